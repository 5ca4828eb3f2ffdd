// Stand-in for GifImageView (Felipecsl.GifImageViewLibrary), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses. It keeps the GIF's bytes; nothing is animated.
using Android.Content;

namespace Felipecsl.GifImageViewLibrary
{
    public class GifImageView : global::Android.Widget.ImageView
    {
        public GifImageView(Context context) : base(context) { }

        internal byte[] Bytes { get; private set; }
        internal bool Animating { get; private set; }

        public void SetBytes(byte[] bytes)
        {
            Bytes = bytes;
        }

        public void StartAnimation()
        {
            Animating = true;
        }
    }
}
