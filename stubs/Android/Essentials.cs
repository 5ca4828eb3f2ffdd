// Stand-in for the platform part of Xamarin.Essentials, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }
    public static class Connectivity { public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet; }
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => global::Android.App.Application.SynchronizationContext.Post(_ => action(), null);
        public static Task InvokeOnMainThreadAsync(Action action) { var tcs = new TaskCompletionSource<object>(); BeginInvokeOnMainThread(() => { try { action(); tcs.SetResult(null); } catch (Exception e) { tcs.SetException(e); } }); return tcs.Task; }
    }
    public static class DeviceInfo { public static string Model { get; set; } = "StandIn"; public static string VersionString { get; set; } = "13"; }
    public readonly struct DisplayInfo { public DisplayInfo(double width, double height) { Width = width; Height = height; } public double Width { get; } public double Height { get; } }
    public static class DeviceDisplay { public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920); }
    public static class FileSystem { public static string AppDataDirectory { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "standin-appdata"); }
    public static class AppInfo { public static string BuildString { get; set; } = "1"; public static string VersionString { get; set; } = "1.0"; }
    public static class Browser { public static System.Collections.Generic.List<string> Opened { get; } = new(); public static Task OpenAsync(string uri) { Opened.Add(uri); return Task.CompletedTask; } }
}
