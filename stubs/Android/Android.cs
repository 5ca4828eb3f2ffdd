// Stand-in for Mono.Android: Android, Android.OS, Android.Content, Android.Content.PM, Android.Content.Res and Android.Util,
// so that the app builds and runs on this machine without Android. Only the types and members that the app uses; the
// device behind them is StandIn.Host (Host.cs) and the resources StandIn.Res (Inflater.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
    public sealed class Resource
    {
        public sealed class Drawable
        {
            public const int IcDelete = 17301564;
            public const int IcDialogAlert = 17301543;
            public const int IcMenuInfoDetails = 17301569;
        }
    }
}


namespace Android.OS
{
    public interface IBinder : Android.Runtime.IJavaObject { }
    public interface IParcelable : Android.Runtime.IJavaObject { }
    public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }
    public static class Build
    {
        /// <summary>
        /// A fixed, settable value; on Android, Build.Model is read-only and names the device.
        /// </summary>
        public static string Model { get; set; } = "StandIn";
        /// <summary>
        /// Fixed at Tiramisu and settable, so version checks take the Tiramisu branch until it is
        /// set; on Android, SdkInt is read-only and reports the device's API level.
        /// </summary>
        public static class VERSION { public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu; }
    }
    /// <summary>Typed values by key; a getter answers its default when the value has another type.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Bundle() { }
        internal void Put(string key, object value) => _values[key] = value;
        internal object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutString(string key, string value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutAll(Bundle bundle)
        {
            foreach (var v in bundle._values) _values[v.Key] = v.Value;
        }
        public int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
        public bool GetBoolean(string key, bool defaultValue) => _values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
    }
}

namespace Android.Content
{
    using Android.OS;
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, NoHistory = 0x40000000, ClearTask = 0x8000, GrantReadUriPermission = 1, GrantWriteUriPermission = 2 }
    public enum FileCreationMode { Private = 0 }
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }
    public interface IDialogInterface : Android.Runtime.IJavaObject { }
    public class DialogClickEventArgs : EventArgs { public DialogClickEventArgs(int which) { Which = which; } public int Which { get; } }
    public class ActivityNotFoundException : Exception { public ActivityNotFoundException(string message) : base(message) { } }
    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }
    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }
    /// <summary>Every context of the app shares the device's resources, package, data folder and preferences.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";
        static readonly Android.Content.Res.Resources _resources = new Android.Content.Res.Resources();
        static readonly Android.Content.PM.PackageManager _packageManager = new StandInPackageManager();
        public virtual Android.Content.Res.Resources Resources => _resources;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Android.Content.PM.PackageManager PackageManager => _packageManager;
        public virtual string PackageName => StandIn.Host.PackageName;
        public virtual Java.IO.File FilesDir => new Java.IO.File(StandIn.Host.DataDir);
        public virtual Java.Lang.Object GetSystemService(string name) => StandIn.Host.SystemService(name);
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => StandIn.Host.Preferences(name);
        public virtual void StartActivity(Intent intent) => StandIn.Host.StartActivity(this, intent, -1, null);

        sealed class StandInPackageManager : Android.Content.PM.PackageManager
        {
            public override Android.Content.PM.PackageInfo GetPackageInfo(string packageName, Android.Content.PM.PackageInfoFlags flags)
            {
                // Any name other than the app's own package throws a plain Exception whose message
                // starts with PackageManager$NameNotFoundException. A catch for Android's
                // PackageManager.NameNotFoundException will not see it, and Android also answers
                // for other installed packages.
                if (packageName != StandIn.Host.PackageName) throw new Exception("PackageManager$NameNotFoundException: " + packageName);
                return new Android.Content.PM.PackageInfo { VersionName = StandIn.Host.VersionName, LongVersionCode = StandIn.Host.VersionCode };
            }
        }
    }
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }
        public Context BaseContext { get; }
    }
    /// <summary>An action with data, or an activity type, with typed extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        Bundle _extras;
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// packageContext is ignored here; Android builds the component from that context's package
        /// name and the given class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }
        internal string Action { get; }
        internal Type Component { get; }
        internal Android.Net.Uri Data { get; private set; }
        internal string DataType { get; private set; }
        internal ActivityFlags Flags { get; private set; }
        Intent Put(string name, object value)
        {
            (_extras ??= new Bundle()).Put(name, value);
            return this;
        }
        object Get(string name) => _extras?.Get(name);
        public Intent PutExtras(Bundle extras)
        {
            (_extras ??= new Bundle()).PutAll(extras);
            return this;
        }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value?.ToArray());
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, Android.OS.IParcelable value) => Put(name, value);
        public Bundle Extras => _extras;
        public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value == null ? null : new List<string>(value));
        public string GetStringExtra(string name) => Get(name) as string;
        public string[] GetStringArrayExtra(string name) => Get(name) as string[];
        public IList<string> GetStringArrayListExtra(string name) => Get(name) as IList<string>;
        public int GetIntExtra(string name, int defaultValue) => Get(name) is int v ? v : defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Get(name) is long v ? v : defaultValue;
        public double GetDoubleExtra(string name, double defaultValue) => Get(name) is double v ? v : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name) is bool v ? v : defaultValue;
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; DataType = type; return this; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14 }
    [Flags] public enum PackageInfoFlags { }
    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }
    public abstract class PackageManager : Java.Lang.Object { public abstract PackageInfo GetPackageInfo(string packageName, [Android.Runtime.GeneratedEnum] PackageInfoFlags flags); }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }
    public class Configuration : Java.Lang.Object { public Orientation Orientation { get; set; } = Orientation.Portrait; }
    public class ColorStateList : Java.Lang.Object { }
    /// <summary>The app's resources: strings and arrays from Resources/values, files from Resources/drawable.</summary>
    public class Resources : Java.Lang.Object
    {
        readonly Android.Util.DisplayMetrics _metrics = new Android.Util.DisplayMetrics();
        readonly Configuration _configuration = new Configuration();
        public virtual Android.Util.DisplayMetrics DisplayMetrics => _metrics;
        public virtual Configuration Configuration => _configuration;
        public virtual string GetString(int id) => StandIn.Res.String(id);
        public virtual string[] GetStringArray(int id) => StandIn.Res.Array(id);
        public virtual System.IO.Stream OpenRawResource(int id) => StandIn.Res.Raw(id);
        public virtual Android.Graphics.Typeface GetFont(int id)
        {
            var name = StandIn.Res.Name("Font", id);
            // A missing font throws a plain Exception here, where Android throws
            // Resources.NotFoundException.
            if (name == null || StandIn.Res.File("font", name) == null) throw new Exception($"Resources$NotFoundException: Font resource ID #0x{id:x}");
            // The returned typeface carries nothing of the font file, whereas Android loads the
            // font from the file.
            return new Android.Graphics.Typeface();
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
    public interface IAttributeSet : Android.Runtime.IJavaObject { }
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed, settable sizes and a density of 1, where Android fills these from the device's
        /// display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 1f;
    }
    public static class TypedValue
    {
        /// <summary>
        /// Sp is scaled by Density here, while Android scales it by ScaledDensity, which follows
        /// the user's font size setting.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit == ComplexUnitType.Px ? value : value * metrics.Density;
    }
}
