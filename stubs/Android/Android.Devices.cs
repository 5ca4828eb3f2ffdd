// Stand-in for Mono.Android: Android.Net, Android.Provider, Android.Webkit, Android.Media and Android.Locations; and the
// FileProvider of AndroidX.Core, so that the app builds and runs on this machine without Android. Only the types and
// members that the app uses. Location fixes come from the device input (StandIn.Hardware.Location).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, IParcelable
    {
        public abstract string Scheme { get; }
        public abstract string Path { get; }

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                throw new ArgumentNullException(nameof(uriString));
            }
            return new StringUri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
            => new StringUri("file://" + EncodePath(file.AbsolutePath), file.AbsolutePath);

        internal static string EncodePath(string path)
            => string.Join("/", Array.ConvertAll(path.Split('/'), System.Uri.EscapeDataString));

        // A URI kept as its string; scheme and path are read from it as Android's Uri.parse reads them.
        internal sealed class StringUri : Uri
        {
            readonly string _text;
            readonly string _path;
            readonly string _scheme;

            public StringUri(string text, string path = null)
            {
                _text = text;
                var end = text.IndexOfAny(new[] { '/', '?', '#' });
                var colon = text.IndexOf(':');
                var rest = text;
                if (colon > 0 && (end < 0 || colon < end))
                {
                    _scheme = text.Substring(0, colon);
                    rest = text.Substring(colon + 1);
                }
                if (path != null)
                {
                    _path = path;
                }
                else if (_scheme == null || rest.StartsWith("/"))
                {
                    // Hierarchical: [//authority]path[?query][#fragment]; an opaque URI (mailto:x) has no path.
                    if (rest.StartsWith("//"))
                    {
                        var slash = rest.IndexOfAny(new[] { '/', '?', '#' }, 2);
                        rest = slash < 0 ? "" : rest.Substring(slash);
                    }
                    var stop = rest.IndexOfAny(new[] { '?', '#' });
                    var raw = stop < 0 ? rest : rest.Substring(0, stop);
                    _path = raw.Length == 0 ? null : System.Uri.UnescapeDataString(raw);
                }
            }

            public override string Scheme => _scheme;
            public override string Path => _path;
            public override string ToString() => _text;
        }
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
        /// <summary>
        /// This stub knows only these twelve extensions and gives null for any other, while
        /// Android's table covers many more types.
        /// </summary>
        static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "pdf", "application/pdf" },
            { "txt", "text/plain" },
            { "csv", "text/csv" },
            { "html", "text/html" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "png", "image/png" },
            { "gif", "image/gif" },
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension)
            => extension != null && Types.TryGetValue(extension, out var type) ? type : null;
    }
}

namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        readonly int _orientation;

        // Reads the orientation from the JPEG's EXIF block; a file without one reads as 0.
        public ExifInterface(string filename)
        {
            _orientation = ReadOrientation(System.IO.File.ReadAllBytes(filename));
        }

        // As on Android, a tag the file does not hold gives null.
        public string GetAttribute(string tag) => tag == TagOrientation && _orientation != 0 ? _orientation.ToString() : null;

        /// <summary>
        /// Only JPEG data is read here, so any other image gives no orientation, while Android's
        /// ExifInterface also reads tags from raw and other formats.
        /// </summary>
        static int ReadOrientation(byte[] d)
        {
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return 0;
            }
            var p = 2;
            while (p + 4 <= d.Length && d[p] == 0xFF)
            {
                var marker = d[p + 1];
                var length = (d[p + 2] << 8) | d[p + 3];
                if (marker == 0xDA || marker == 0xD9)
                {
                    break;
                }
                // APP1 "Exif\0\0" then a TIFF header; IFD0's entry 0x0112 is the orientation.
                if (marker == 0xE1 && p + 10 + 8 <= d.Length && d[p + 4] == 'E' && d[p + 5] == 'x' && d[p + 6] == 'i' && d[p + 7] == 'f')
                {
                    var t = p + 10;
                    var little = d[t] == 'I';
                    int U16(int o) => little ? d[o] | (d[o + 1] << 8) : (d[o] << 8) | d[o + 1];
                    int U32(int o) => little ? U16(o) | (U16(o + 2) << 16) : (U16(o) << 16) | U16(o + 2);
                    var ifd = t + U32(t + 4);
                    if (ifd + 2 > d.Length)
                    {
                        return 0;
                    }
                    var count = U16(ifd);
                    for (var i = 0; i < count && ifd + 2 + i * 12 + 12 <= d.Length; i++)
                    {
                        var e = ifd + 2 + i * 12;
                        if (U16(e) == 0x0112)
                        {
                            return U16(e + 8);
                        }
                    }
                    return 0;
                }
                p += 2 + length;
            }
            return 0;
        }
    }
}

namespace Android.Locations
{
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, [Android.Runtime.GeneratedEnum] Availability status, Bundle extras);
    }

    // The device has one location service: every LocationManager shares its listeners and its last fix.
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        static readonly object Gate = new object();
        static readonly Dictionary<ILocationListener, string> Listeners = new Dictionary<ILocationListener, string>();
        static Location _last;

        public static LocationManager Instance { get; } = new LocationManager();

        /// <summary>
        /// minTimeMs and minDistanceM are ignored in this stub, and every fix reaches every
        /// listener whatever its provider. Android sends updates only as often and as far apart as
        /// those limits allow.
        /// </summary>
        public virtual void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (Gate)
            {
                Listeners[listener] = provider;
            }
        }

        public virtual void RemoveUpdates(ILocationListener listener)
        {
            lock (Gate)
            {
                Listeners.Remove(listener);
            }
        }

        /// <summary>
        /// This stub shares one fix across all providers and relabels it with the provider asked
        /// for, while Android keeps a separate last location for each provider.
        /// </summary>
        public virtual Location GetLastKnownLocation(string provider)
        {
            lock (Gate)
            {
                return _last == null ? null : new Location(provider) { Latitude = _last.Latitude, Longitude = _last.Longitude };
            }
        }

        // A fix from the device: it becomes the last known location and goes to each listener on the main
        // thread, unless that listener was removed before its turn.
        internal static void Fix(double latitude, double longitude)
        {
            List<KeyValuePair<ILocationListener, string>> targets;
            lock (Gate)
            {
                _last = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude };
                targets = new List<KeyValuePair<ILocationListener, string>>(Listeners);
            }
            foreach (var target in targets)
            {
                var location = new Location(target.Value) { Latitude = latitude, Longitude = longitude };
                StandIn.Main.Post(() =>
                {
                    bool listening;
                    lock (Gate)
                    {
                        listening = Listeners.ContainsKey(target.Key);
                    }
                    if (listening)
                    {
                        target.Key.OnLocationChanged(location);
                    }
                });
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>
    /// This stub builds a URI for any file, with its full path after the authority. Android's
    /// FileProvider maps the path through its declared roots and throws IllegalArgumentException
    /// for a file outside them.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        // A content URI for the file; its Path is the file's absolute path, so whoever receives it can
        // write or read the file there.
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
            => new Android.Net.Uri.StringUri("content://" + authority + Android.Net.Uri.EncodePath(file.AbsolutePath), file.AbsolutePath);
    }
}
