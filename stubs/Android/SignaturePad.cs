// Stand-in for SignaturePad (Xamarin.Controls), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Xamarin.Controls
{
    public class SignaturePadView : global::Android.Widget.RelativeLayout
    {
        public SignaturePadView(Context context) : base(context) { }
        public bool IsBlank => true;
        public global::Android.Graphics.Bitmap GetImage(global::Android.Graphics.Color strokeColor, global::Android.Graphics.Color fillColor, bool shouldCrop = true, bool keepAspectRatio = true) => null;
        public void Clear() { }
    }
}
