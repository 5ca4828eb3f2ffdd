// Stand-in for the Android part of Xamarin.Forms (Forms.Init, ToAndroid), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Xamarin.Forms
{
    public static class Forms { public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle) { } }
}
namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Xamarin.Forms.Color self) => new global::Android.Graphics.Color((byte)(self.R * 255), (byte)(self.G * 255), (byte)(self.B * 255), (byte)(self.A * 255));
    }
}
