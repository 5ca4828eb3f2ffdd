// Stand-in for Mono.Android: Android.Net, Android.Provider, Android.Webkit, Android.Media and Android.Locations; and the FileProvider of AndroidX.Core, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public abstract string Path { get; }
        public static Uri Parse(string uriString) => null;
        public static Uri FromFile(Java.IO.File file) => null;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();
        public string GetMimeTypeFromExtension(string extension) => null;
    }
}


namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public ExifInterface(string filename) { }
        public string GetAttribute(string tag) => null;
    }
}

namespace Android.Locations
{
    using Android.OS;
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }
    public class Location : Java.Lang.Object { public double Latitude { get; set; } public double Longitude { get; set; } }
    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, [Android.Runtime.GeneratedEnum] Availability status, Bundle extras);
    }
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public virtual void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener) { }
        public virtual void RemoveUpdates(ILocationListener listener) { }
        public virtual Location GetLastKnownLocation(string provider) => null;
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => null;
    }
}
