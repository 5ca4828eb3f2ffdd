/*
 * Applies an EXIF orientation value to a bitmap by building a rotation or mirror matrix and
 * drawing a filtered copy.
 */
using Android.Graphics;
using Android.Media;

namespace Forms.Mobile.Droid.Utilities
{
    public static class BitmapUtil
    {
        /// <summary>
        /// Normal and unrecognized values return the input untouched; every other case returns a
        /// new bitmap and recycles the input, so callers must stop using the bitmap they passed in.
        /// </summary>
        public static Bitmap RotateBitmap(Bitmap bitmap, Orientation orientation)
        {
            Matrix matrix = new Matrix();
            switch (orientation)
            {
                case Orientation.Normal:
                    return bitmap;
                case Orientation.Rotate90:
                    matrix.SetRotate(90);
                    break;
                case Orientation.Rotate180:
                    matrix.SetRotate(180);
                    break;
                case Orientation.Rotate270:
                    matrix.SetRotate(-90);
                    break;
                case Orientation.FlipHorizontal:
                    matrix.SetScale(-1, 1);
                    break;
                // Rotating 180 degrees and then mirroring left to right gives a top-to-bottom
                // flip.
                case Orientation.FlipVertical:
                    matrix.SetRotate(180);
                    matrix.PostScale(-1, 1);
                    break;
                // Transpose and Transverse combine a quarter turn with a horizontal mirror.
                case Orientation.Transpose:
                    matrix.SetRotate(90);
                    matrix.PostScale(-1, 1);
                    break;
                case Orientation.Transverse:
                    matrix.SetRotate(-90);
                    matrix.PostScale(-1, 1);
                    break;
                default:
                    return bitmap;
            }

            Bitmap bmRotated = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
            bitmap.Recycle();
            return bmRotated;
        }
    }
}
