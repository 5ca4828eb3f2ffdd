// Stand-in for GifImageView (Felipecsl.GifImageViewLibrary), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Felipecsl.GifImageViewLibrary
{
    public class GifImageView : global::Android.Widget.ImageView
    {
        public GifImageView(Context context) : base(context) { }
        public void SetBytes(byte[] bytes) { }
        public void StartAnimation() { }
    }
}
