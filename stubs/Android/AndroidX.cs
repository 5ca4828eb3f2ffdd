// Stand-in for the AndroidX libraries, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static PermissionCheck CheckSelfPermission(Context context, string permission) => new PermissionCheck(Android.Content.PM.Permission.Granted);
        public static int GetColor(Context context, int id) => 0;
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => null;
    }
    // Real binding returns Android.Content.PM.Permission; callers compare it both with Permission.X and with (int)Permission.X.
    public readonly struct PermissionCheck
    {
        readonly Android.Content.PM.Permission _value;
        public PermissionCheck(Android.Content.PM.Permission value) { _value = value; }
        public static implicit operator Android.Content.PM.Permission(PermissionCheck p) => p._value;
        public static implicit operator int(PermissionCheck p) => (int)p._value;
    }
}
namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) { }
    }
}
namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback : Android.Runtime.IJavaObject { void OnActivityResult(Java.Lang.Object result); }
    public class ActivityResult : Java.Lang.Object
    {
        public ActivityResult(int resultCode, Intent data) { ResultCode = resultCode; Data = data; }
        public int ResultCode { get; }
        public Intent Data { get; }
    }
    public abstract class ActivityResultLauncher : Java.Lang.Object { public abstract void Launch(Java.Lang.Object input); }
}
namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object { }
    public sealed class ActivityResultContracts
    {
        public sealed class StartActivityForResult : ActivityResultContract { }
    }
}
namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        public virtual FragmentManager SupportFragmentManager { get; }
    }
    public abstract class FragmentManager : Java.Lang.Object
    {
        public event EventHandler BackStackChanged;
        public abstract int BackStackEntryCount { get; }
        public abstract FragmentTransaction BeginTransaction();
        public abstract void PopBackStack();
    }
    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction AddToBackStack(string name);
        public abstract int Commit();
    }
    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }
        public Context Context { get; }
        public FragmentActivity Activity { get; }
        public View View { get; }
        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Intent data) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void StartActivityForResult(Intent intent, int requestCode) { }
        public AndroidX.Activity.Result.ActivityResultLauncher RegisterForActivityResult(AndroidX.Activity.Result.Contract.ActivityResultContract contract, AndroidX.Activity.Result.IActivityResultCallback callback) => null;
    }
    public class DialogFragment : Fragment
    {
        public virtual void Dismiss() { }
        public virtual void OnDismiss(IDialogInterface dialog) { }
        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => null;
        public virtual void Show(FragmentManager manager, string tag) { }
    }
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        protected FragmentPagerAdapter(FragmentManager fm) { }
        public abstract int Count { get; }
        public abstract Fragment GetItem(int position);
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }
}
namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object { }
    public class ViewPager : Android.Views.ViewGroup
    {
        public ViewPager(Context context) : base(context) { }
        public PagerAdapter Adapter { get; set; }
        public int CurrentItem { get; set; }
    }
}
namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public virtual void SetDisplayShowHomeEnabled(bool showHome) { }
    }
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public virtual ActionBar SupportActionBar { get; }
        public virtual void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { }
    }
    public class AppCompatDialog : Android.App.Dialog { }
    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment { }
    public class AlertDialog : AppCompatDialog
    {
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
    public class ActionBarDrawerToggle : Java.Lang.Object
    {
        public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
        public bool DrawerIndicatorEnabled { get; set; }
        public void SyncState() { }
    }
}
namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public class NavigationClickEventArgs : EventArgs { }
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public string Title { get; set; }
        public string Subtitle { get; set; }
    }
    public class AppCompatSeekBar : Android.Widget.SeekBar { public AppCompatSeekBar(Context context) : base(context) { } }
    public class AppCompatTextView : Android.Widget.TextView { public AppCompatTextView(Context context) : base(context) { } }
}
namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : Android.Views.ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
        public abstract class LayoutManager : Java.Lang.Object { }
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
        }
        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public void NotifyDataSetChanged() { }
        }
        public virtual void SetLayoutManager(LayoutManager layout) { }
        public virtual void SetAdapter(Adapter adapter) { }
        public virtual void ScrollToPosition(int position) { }
    }
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public LinearLayoutManager(Context context) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
    }
}
namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : Android.Views.ViewGroup { public DrawerLayout(Context context) : base(context) { } }
}
namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : Android.Views.ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
    }
}
namespace AndroidX.Work
{
    public sealed class WorkerParameters : Java.Lang.Object { }
    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams) { }
        public abstract class Result : Java.Lang.Object { }
    }
    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        public abstract Result DoWork();
    }
}
namespace AndroidX.VectorDrawable.Graphics.Drawable
{
    public abstract class Animatable2CompatAnimationCallback : Java.Lang.Object
    {
        public virtual void OnAnimationEnd(Android.Graphics.Drawables.Drawable drawable) { }
        public virtual void OnAnimationStart(Android.Graphics.Drawables.Drawable drawable) { }
    }
}
