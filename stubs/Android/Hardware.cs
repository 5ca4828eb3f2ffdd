// Stand-in for the device's hardware and the input that drives it: the barcode scanner, the camera, the signature
// pad, the location fix, taps on a map, the push token and the network. The host's device input calls these.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Views;

namespace StandIn
{
    public static class Hardware
    {
        // A scan screen is open and waiting for a code.
        public static bool ScanPending => ZXing.Mobile.MobileBarcodeScanner.Pending;

        // The scanner reads this text; false when no scan is waiting. (Nothing tells the format, so QR code.)
        public static bool Scan(string text)
            => ZXing.Mobile.MobileBarcodeScanner.Finish(new ZXing.Result(text, null, null, ZXing.BarcodeFormat.QR_CODE));

        // The user backs out of the scan screen: the scan ends without a result.
        public static bool CancelScan() => ZXing.Mobile.MobileBarcodeScanner.Finish(null);

        // The camera's picture: a blank (white) 1600 x 1200 JPEG.
        public static void TakePicture(string path)
        {
            File.WriteAllBytes(path, Android.Graphics.ImageFiles.BlankJpeg(1600, 1200));
        }

        // A stroke across the signature pad on screen; false when none is shown.
        public static bool Sign()
        {
            var pad = Xamarin.Controls.SignaturePadView.OnScreen();
            if (pad == null)
            {
                return false;
            }
            Main.Run(pad.DrawStroke);
            return true;
        }

        // The device's location fix: the last known location from now on, and news to every location listener.
        public static void Location(double latitude, double longitude)
        {
            Android.Locations.LocationManager.Fix(latitude, longitude);
        }

        // A tap at that point of the map on screen; false when none is shown.
        public static bool MapTap(double latitude, double longitude)
        {
            var map = Android.Gms.Maps.GoogleMap.OnScreen();
            if (map == null)
            {
                return false;
            }
            Main.Run(() => map.Tap(new Android.Gms.Maps.Model.LatLng(latitude, longitude)));
            return true;
        }

        // A new push token: saved as the device's token and announced to the app's messaging service, which
        // is created for it (as Android starts a service for a message) and told on the main thread.
        public static string NewPushToken()
        {
            var token = Firebase.Iid.FirebaseInstanceId.NewToken();
            var service = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(Types)
                .FirstOrDefault(t => t.IsSubclassOf(typeof(Firebase.Messaging.FirebaseMessagingService)) && !t.IsAbstract);
            if (service != null)
            {
                Main.Post(() => ((Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(service)).OnNewToken(token));
            }
            return token;
        }

        static Type[] Types(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        // Network on (Internet) or off (None), as Essentials' Connectivity reports it.
        public static void Network(bool on)
        {
            Xamarin.Essentials.Connectivity.Online = on;
        }
    }

    // The main thread (contract 1) and what is on screen, for the stand-in's own use.
    internal static class Main
    {
        public static bool IsMain
            => Android.App.Application.SynchronizationContext != null
                && SynchronizationContext.Current == Android.App.Application.SynchronizationContext;

        // Without a main thread (no device running), the work goes to the thread pool.
        public static void Post(Action action)
        {
            var main = Android.App.Application.SynchronizationContext;
            if (main != null)
            {
                main.Post(_ => action(), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => action());
            }
        }

        public static void Run(Action action)
        {
            if (IsMain)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        // A view is on screen when it and its ancestors are visible, in the current activity or its open dialog.
        public static bool IsShown(View view)
        {
            var top = view;
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.Visibility != ViewStates.Visible)
                {
                    return false;
                }
                top = v;
            }
            var current = Host.CurrentActivity;
            if (current == null || view == null)
            {
                return false;
            }
            return top is Android.App.FrameLayoutRoot root
                ? root.Owner == current
                : current.Dialogs.Any(d => d.ContentView == top);
        }
    }
}
