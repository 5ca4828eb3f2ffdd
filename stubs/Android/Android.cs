// Stand-in for Mono.Android: Android, Android.OS, Android.Content, Android.Util, Android.Net, Android.Webkit, Android.Media, Android.Locations, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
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
        public static string Model { get; set; } = "StandIn";
        public static class VERSION { public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu; }
    }
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Bundle() { }
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutString(string key, string value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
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
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";
        public virtual Android.Content.Res.Resources Resources => null;
        public virtual Context ApplicationContext => null;
        public virtual Android.Content.PM.PackageManager PackageManager => null;
        public virtual string PackageName => null;
        public virtual Java.Lang.Object GetSystemService(string name) => null;
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => null;
        public virtual void StartActivity(Intent intent) { }
    }
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }
        public Context BaseContext { get; }
    }
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public Intent() { }
        public Intent(string action) { }
        public Intent(string action, Android.Net.Uri uri) { }
        public Intent(Context packageContext, Type type) { }
        public Intent PutExtra(string name, string value) => this;
        public Intent PutExtra(string name, string[] value) => this;
        public Intent PutExtra(string name, int value) => this;
        public Intent PutExtra(string name, long value) => this;
        public Intent PutExtra(string name, double value) => this;
        public Intent PutExtra(string name, bool value) => this;
        public Intent PutExtra(string name, Android.OS.IParcelable value) => this;
        public Bundle Extras => null;
        public Intent PutStringArrayListExtra(string name, IList<string> value) => this;
        public string GetStringExtra(string name) => null;
        public string[] GetStringArrayExtra(string name) => null;
        public IList<string> GetStringArrayListExtra(string name) => null;
        public int GetIntExtra(string name, int defaultValue) => defaultValue;
        public long GetLongExtra(string name, long defaultValue) => defaultValue;
        public double GetDoubleExtra(string name, double defaultValue) => defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => defaultValue;
        public Intent SetFlags(ActivityFlags flags) => this;
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent SetDataAndType(Android.Net.Uri data, string type) => this;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14 }
    [Flags] public enum PackageInfoFlags { }
    public class PackageInfo : Java.Lang.Object { public string VersionName { get; set; } }
    public abstract class PackageManager : Java.Lang.Object { public abstract PackageInfo GetPackageInfo(string packageName, [Android.Runtime.GeneratedEnum] PackageInfoFlags flags); }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }
    public class Configuration : Java.Lang.Object { public Orientation Orientation { get; set; } }
    public class ColorStateList : Java.Lang.Object { }
    public class Resources : Java.Lang.Object
    {
        public virtual Android.Util.DisplayMetrics DisplayMetrics => null;
        public virtual Configuration Configuration => null;
        public virtual string GetString(int id) => null;
        public virtual string[] GetStringArray(int id) => null;
        public virtual System.IO.Stream OpenRawResource(int id) => null;
        public virtual Android.Graphics.Typeface GetFont(int id) => null;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
    public interface IAttributeSet : Android.Runtime.IJavaObject { }
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 1f;
    }
    public static class TypedValue { public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value; }
}
