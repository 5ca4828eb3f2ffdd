// Stand-in for ZXing.Mobile, the barcode scanner, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static void Initialize(global::Android.App.Application app) { }
        public Task<ZXing.Result> Scan() => Task.FromResult<ZXing.Result>(null);
    }
}
