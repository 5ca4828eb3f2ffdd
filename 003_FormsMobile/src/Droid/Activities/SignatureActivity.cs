/*
 * Captures a signature on a pad and saves it as a PNG at the path given in the "filePath" extra.
 * If a file already exists there, it is shown as an image instead of the pad, and clear switches
 * back to an empty pad. Accept returns Canceled while that image is untouched. Otherwise accept
 * writes or deletes the file and returns OK with the path in "file" and a "cleared" flag. Cancel
 * returns Canceled and leaves the file as it is.
 */
using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;

using Xamarin.Controls;


namespace Forms.Mobile.Droid.Activities
{
    [Activity(Label = "Signature", Theme = "@style/AppTheme")]
    public class SignatureActivity : Android.App.Activity
    {
        string _filePath;
        /// <summary>
        /// True while an existing saved image is shown unchanged; clear resets it.
        /// </summary>
        bool _exists;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.signature_layout);

            _filePath = Intent.GetStringExtra("filePath");

            var signature = FindViewById<SignaturePadView>(Resource.Id.signatureView);
            if (System.IO.File.Exists(_filePath))
            {
                _exists = true;
                signature.Visibility = Android.Views.ViewStates.Gone;
                var img = FindViewById<ImageView>(Resource.Id.imageView);
                img.SetImageBitmap(BitmapFactory.DecodeFile(_filePath));
                img.Visibility = Android.Views.ViewStates.Visible;
            }

            FindViewById(Resource.Id.acceptButton).Click += (s, e) =>
            {
                if (_exists)
                {
                    // Nothing was redrawn, so the caller keeps the file it already has.
                    SetResult(Android.App.Result.Canceled);
                }
                else
                {
                    // A cleared signature's file is deleted only now, so cancel keeps it.
                    if (signature.IsBlank && System.IO.File.Exists(_filePath))
                        System.IO.File.Delete(_filePath);

                    if (!signature.IsBlank)
                    {
                        // The strokes are black on a transparent background.
                        var image = signature.GetImage(Color.Black, Color.Transparent, true, true);
                        SaveSignature(image);
                    }
                    var data = new Intent();
                    data.PutExtra("file", _filePath);
                    // "cleared" is true when the pad was left blank; no file is written then and
                    // any earlier file was deleted above.
                    data.PutExtra("cleared", signature.IsBlank);

                    SetResult(Android.App.Result.Ok, data);
                }
                Finish();
            };

            FindViewById(Resource.Id.clearButton).Click += (s, e) =>
            {
                signature.Clear();
                signature.Visibility = Android.Views.ViewStates.Visible;
                FindViewById<ImageView>(Resource.Id.imageView).Visibility = Android.Views.ViewStates.Gone;
                // The stored file stays until accept, so clearing and then cancelling keeps the old
                // signature.
                _exists = false;
            };

            FindViewById(Resource.Id.cancelButton).Click += (s, e) =>
            {
                SetResult(Android.App.Result.Canceled);
                Finish();
            };
        }

        string SaveSignature(Bitmap bitmap)
        {
            if (bitmap != null)
            {
                // FileMode.Create overwrites any earlier signature at the same path.
                using (var stream = new FileStream(_filePath, FileMode.Create))
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                }

                return _filePath;
            }
            // With no bitmap, nothing is written and null comes back.
            return null;
        }
    }
}
