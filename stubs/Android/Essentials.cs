// Stand-in for the platform part of Xamarin.Essentials, so that the app builds and runs on this machine without
// Android. Only the types and members that the app uses. Each reads the stand-in device as Essentials reads Android:
// the main thread, the network state (StandIn.Hardware.Network), the display, the data folder and the package info.
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public static class Connectivity
    {
        internal static volatile bool Online = true;

        public static NetworkAccess NetworkAccess => Online ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public static class MainThread
    {
        public static bool IsMainThread => StandIn.Main.IsMain;

        // As Essentials: on the main thread the action runs at once, elsewhere it is posted there.
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                StandIn.Main.Post(action);
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (IsMainThread)
            {
                action();
                return Task.CompletedTask;
            }
            var done = new TaskCompletionSource<object>();
            StandIn.Main.Post(() =>
            {
                try
                {
                    action();
                    done.SetResult(null);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }

    public static class DeviceInfo
    {
        public static string Model => global::Android.OS.Build.Model;

        // The Android version of the stand-in device (API level 33).
        public static string VersionString => "13";
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = global::Android.App.Application.Context.Resources.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => global::Android.App.Application.Context.FilesDir.AbsolutePath;
    }

    public static class AppInfo
    {
        static global::Android.Content.PM.PackageInfo Package
        {
            get
            {
                var context = global::Android.App.Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, 0);
            }
        }

        public static string VersionString => Package.VersionName;
        public static string BuildString => Package.LongVersionCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static class Browser
    {
        // As Essentials: the link goes to whatever app views it, in a task of its own.
        public static Task OpenAsync(string uri)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(new Uri(uri).AbsoluteUri));
            intent.SetFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
