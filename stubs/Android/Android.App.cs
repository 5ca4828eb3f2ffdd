// Stand-in for Mono.Android: Android.App, so that the app builds and runs on this machine without Android. Only the types
// and members that the app uses. Activities live on the device's stack (StandIn.Host), dialogs belong to their activity.
using System;
using System.Collections.Generic;
using System.Linq;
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
        FragmentManager _fragmentManager;
        View _focus;
        internal readonly FrameLayoutRoot Root;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal readonly List<Action> PendingResults = new List<Action>();
        internal bool Resumed;
        internal bool Finishing;
        internal object ResultTarget;
        internal int RequestCode;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Activity() { Root = new FrameLayoutRoot(this); }
        public Intent Intent { get; set; }
        public Application Application { get; set; }
        public FragmentManager FragmentManager => _fragmentManager ??= new FragmentManager(this);
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public View CurrentFocus => _focus;
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void SetContentView(int layoutResID)
        {
            Root.RemoveAllViews();
            StandIn.Res.Inflate(this, layoutResID, Root, true);
        }
        public View FindViewById(int id) => Root.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StandIn.Host.StartActivity(this, intent, requestCode, this);
        public void SetResult([Android.Runtime.GeneratedEnum] Result resultCode) => SetResult(resultCode, null);
        public void SetResult([Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }
        public virtual void Finish() => StandIn.Host.Finish(this);
        public virtual void FinishAffinity() => StandIn.Host.FinishAffinity(this);
        public virtual void Recreate() => StandIn.Host.Recreate(this);

        /// <summary>
        /// OnCreate always gets a null bundle in this stub, while Android passes the saved instance
        /// state when it recreates an activity.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal virtual void ResumeFragments() { }

        /// <summary>Moves the focus to a view, telling the one that had it.</summary>
        internal void Focus(View view)
        {
            if (_focus == view) return;
            var old = _focus;
            _focus = view;
            old?.RaiseFocusChange(false);
            view?.RaiseFocusChange(true);
        }
    }
    /// <summary>The window's root view that holds an activity's content.</summary>
    internal sealed class FrameLayoutRoot : Android.Widget.FrameLayout
    {
        public FrameLayoutRoot(Activity activity) : base(activity) { Owner = activity; }
        public readonly Activity Owner;
    }
    public class Service : ContextWrapper { public Service() : base(null) { } }
    /// <summary>A platform fragment, as declared with &lt;fragment&gt; in a layout.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; internal set; }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }
    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity _activity;
        readonly List<Fragment> _fragments = new List<Fragment>();
        internal FragmentManager(Activity activity) { _activity = activity; }
        public virtual Fragment FindFragmentById(int id) => _fragments.LastOrDefault(f => f.Id == id);
        internal void Attach(Fragment fragment, ViewGroup container, string tag)
        {
            fragment.Activity = _activity;
            fragment.Id = container.Id;
            _fragments.Add(fragment);
            fragment.View = fragment.OnCreateView(LayoutInflater.From(_activity), container, null);
            if (fragment.View != null) container.AddView(fragment.View);
        }
    }
    /// <summary>A dialog shown over its activity; its buttons are pressed through the device input.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal Context Context;
        internal Activity Owner;
        internal string Title;
        internal string Message;
        internal bool Cancelable = true;
        internal View ContentView;
        internal bool Showing;
        internal Action Dismissed;
        internal readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
        public event EventHandler ShowEvent;
        public virtual void Show()
        {
            if (Showing) return;
            Owner = StandIn.Host.ActivityOf(Context);
            Showing = true;
            Owner?.Dialogs.Add(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }
        internal void Dismiss()
        {
            if (!Showing) return;
            Showing = false;
            Owner?.Dialogs.Remove(this);
            Dismissed?.Invoke();
        }
        internal void SetButtonInternal(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.RemoveAll(b => b.Which == which);
            Buttons.Add((which, text, handler));
        }
        /// <summary>A button pressed: its handler runs, then the dialog closes.</summary>
        internal virtual void Press(int which)
        {
            var button = Buttons.First(b => b.Which == which);
            button.Handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }
    }
    public class AlertDialog : Dialog
    {
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => SetButtonInternal(whichButton, text, handler);
        public class Builder : StandIn.DialogBuilder<Builder, AlertDialog> { public Builder(Context context) : base(context) { } }
    }
    /// <summary>The date picker: OK sets the date shown (the device input can change it first), Cancel closes.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public interface IOnDateSetListener : Android.Runtime.IJavaObject { void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth); }
        readonly IOnDateSetListener _listener;
        internal DateTime Date;
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth)
        {
            Context = context;
            _listener = listener;
            Date = new DateTime(year, month + 1, dayOfMonth);
            SetButtonInternal((int)DialogButtonType.Positive, "OK", null);
            SetButtonInternal((int)DialogButtonType.Negative, "Cancel", null);
        }
        internal override void Press(int which)
        {
            if (which == (int)DialogButtonType.Positive)
            {
                Dismiss();
                _listener?.OnDateSet(new Android.Widget.DatePicker(Context), Date.Year, Date.Month - 1, Date.Day);
                return;
            }
            base.Press(which);
        }
    }
    /// <summary>The time picker: OK sets the time shown (the device input can change it first), Cancel closes.</summary>
    public class TimePickerDialog : AlertDialog
    {
        public interface IOnTimeSetListener : Android.Runtime.IJavaObject { void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute); }
        readonly IOnTimeSetListener _listener;
        internal TimeSpan Time;
        /// <summary>
        /// is24HourView is ignored in this stub; on Android it chooses between a 24-hour and an
        /// AM/PM clock in the picker.
        /// </summary>
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
        {
            Context = context;
            _listener = listener;
            Time = new TimeSpan(hourOfDay, minute, 0);
            SetButtonInternal((int)DialogButtonType.Positive, "OK", null);
            SetButtonInternal((int)DialogButtonType.Negative, "Cancel", null);
        }
        internal override void Press(int which)
        {
            if (which == (int)DialogButtonType.Positive)
            {
                Dismiss();
                _listener?.OnTimeSet(new Android.Widget.TimePicker(Context), Time.Hours, Time.Minutes);
                return;
            }
            base.Press(which);
        }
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

namespace StandIn
{
    /// <summary>The AlertDialog builders of both libraries: title, message, cancelable, buttons; Show shows the dialog.</summary>
    public abstract class DialogBuilder<TBuilder, TDialog> : Java.Lang.Object where TBuilder : DialogBuilder<TBuilder, TDialog> where TDialog : Android.App.Dialog, new()
    {
        readonly TDialog _dialog = new TDialog();
        protected DialogBuilder(Android.Content.Context context) { _dialog.Context = context; }
        public virtual TBuilder SetTitle(string title) { _dialog.Title = title; return (TBuilder)this; }
        public virtual TBuilder SetMessage(string message) { _dialog.Message = message; return (TBuilder)this; }
        /// <summary>
        /// The icon is ignored in this stub, while Android's builder shows it in the dialog's
        /// title.
        /// </summary>
        public virtual TBuilder SetIcon(int iconId) => (TBuilder)this;
        public virtual TBuilder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return (TBuilder)this; }
        public virtual TBuilder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog.SetButtonInternal(-1, text, handler); return (TBuilder)this; }
        public virtual TBuilder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog.SetButtonInternal(-2, text, handler); return (TBuilder)this; }
        /// <summary>
        /// Android's Builder.show creates a new dialog on each call, but this stub holds one
        /// dialog. A second Show returns the same instance and, while that dialog is showing, does
        /// nothing more.
        /// </summary>
        public virtual TDialog Show()
        {
            _dialog.Show();
            return _dialog;
        }
    }
}
