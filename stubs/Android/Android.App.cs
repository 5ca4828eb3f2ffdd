// Stand-in for Mono.Android: Android.App, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Android.App
{
    using Android.Content;
    using Android.OS;
    using Android.Views;
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
    public class Application : ContextWrapper
    {
        public Application() : base(null) { }
        public static Context Context { get; set; }
        public static System.Threading.SynchronizationContext SynchronizationContext { get; set; }
    }
    public class Activity : ContextThemeWrapper
    {
        public Intent Intent { get; set; }
        public Application Application { get; set; }
        public FragmentManager FragmentManager { get; }
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public View CurrentFocus { get; }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void SetContentView(int layoutResID) { }
        public View FindViewById(int id) => null;
        public T FindViewById<T>(int id) where T : View => null;
        public virtual void StartActivityForResult(Intent intent, int requestCode) { }
        public void SetResult([Android.Runtime.GeneratedEnum] Result resultCode) { }
        public void SetResult([Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void Finish() { }
        public virtual void FinishAffinity() { }
        public virtual void Recreate() { }
    }
    public class Service : ContextWrapper { public Service() : base(null) { } }
    public class Fragment : Java.Lang.Object { }
    public class FragmentManager : Java.Lang.Object { public virtual Fragment FindFragmentById(int id) => null; }
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public event EventHandler ShowEvent;
        public virtual void Show() { }
    }
    public class AlertDialog : Dialog
    {
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) { }
        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }
            public virtual Builder SetTitle(string title) => this;
            public virtual Builder SetMessage(string message) => this;
            public virtual Builder SetIcon(int iconId) => this;
            public virtual Builder SetCancelable(bool cancelable) => this;
            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual AlertDialog Show() => new AlertDialog();
        }
    }
    public class DatePickerDialog : AlertDialog
    {
        public interface IOnDateSetListener : Android.Runtime.IJavaObject { void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth); }
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) { }
    }
    public class TimePickerDialog : AlertDialog
    {
        public interface IOnTimeSetListener : Android.Runtime.IJavaObject { void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute); }
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }
}
