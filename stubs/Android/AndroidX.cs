// Stand-in for the AndroidX libraries, so that the app builds and runs on this machine without Android. Only the types and
// members that the app uses: fragments with their back stack, dialogs, the pager, the toolbar and the recycler view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>Denied until the device has granted the permission.</summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) =>
            StandIn.Host.IsGranted(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
        public static int GetColor(Context context, int id) => StandIn.Res.Color(id);
        /// <summary>
        /// The id is ignored and a new drawable is made on each call, whereas Android returns the
        /// drawable that the resource defines.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => new StandIn.ImageDrawable();
    }
}
namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => StandIn.Host.RequestPermissions(activity, permissions, requestCode);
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
        FragmentManager _support;
        public virtual FragmentManager SupportFragmentManager => _support ??= new FragmentManager(this);
        internal override void ResumeFragments()
        {
            base.ResumeFragments();
            _support?.ResumeAll();
        }
    }
    /// <summary>The activity's fragments: transactions run on the main thread after the caller returns.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<List<(bool Added, Fragment Fragment)>> _backStack = new List<List<(bool, Fragment)>>();
        internal FragmentManager(FragmentActivity activity) { _activity = activity; }
        public event EventHandler BackStackChanged;
        public virtual int BackStackEntryCount => _backStack.Count;
        public virtual FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public virtual void PopBackStack() => StandIn.Host.Post(Pop);
        bool Alive => StandIn.Host.Stack.Contains(_activity);

        internal void Execute(FragmentTransaction transaction)
        {
            if (!Alive) return;
            var done = new List<(bool, Fragment)>();
            foreach (var op in transaction.Ops)
            {
                var container = _activity.FindViewById(op.ContainerId) as ViewGroup
                    ?? throw new ArgumentException($"IllegalArgumentException: No view found for id 0x{op.ContainerId:x} ({StandIn.Res.Name("Id", op.ContainerId) ?? "?"}) for fragment {op.Fragment.GetType().Name}");
                if (op.Replace)
                {
                    foreach (var f in _added.Where(f => f.Container == container).ToList())
                    {
                        Detach(f);
                        done.Add((false, f));
                    }
                }
                Attach(op.Fragment, container);
                done.Add((true, op.Fragment));
            }
            if (transaction.BackStack)
            {
                _backStack.Add(done);
                BackStackChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void Pop()
        {
            if (_backStack.Count == 0 || !Alive) return;
            var done = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            for (int i = done.Count - 1; i >= 0; i--)
            {
                if (done[i].Added) Detach(done[i].Fragment);
                else CreateView(done[i].Fragment, done[i].Fragment.Container);
            }
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Attaches a fragment and runs it up to the activity's state: its view goes into the container, or for
        /// a dialog fragment without one, into its dialog, which shows.</summary>
        internal void Attach(Fragment fragment, ViewGroup container)
        {
            if (!Alive) return;
            fragment.Activity = _activity;
            fragment.Context = _activity;
            fragment.OnAttach(_activity);
            fragment.OnCreate(null);
            CreateView(fragment, container);
        }

        void CreateView(Fragment fragment, ViewGroup container)
        {
            _added.Add(fragment);
            fragment.Container = container;
            Android.App.Dialog dialog = null;
            if (fragment is DialogFragment df && container == null)
            {
                dialog = df.Dialog = df.OnCreateDialog(null);
                dialog.Context ??= _activity;
                dialog.Dismissed = () =>
                {
                    Detach(df);
                    df.OnDismiss(dialog);
                };
            }
            fragment.View = fragment.OnCreateView(LayoutInflater.From(_activity), container, null);
            if (fragment.View != null)
            {
                container?.AddView(fragment.View);
                fragment.OnViewCreated(fragment.View, null);
            }
            if (dialog != null)
            {
                dialog.ContentView = fragment.View;
                dialog.Show();
            }
            if (_activity.Resumed) fragment.OnResume();
        }

        /// <summary>
        /// Only removes the fragment and its view; Android also runs the fragment's pause, stop,
        /// destroy-view, destroy and detach callbacks, and none of them are called here.
        /// </summary>
        internal void Detach(Fragment fragment)
        {
            _added.Remove(fragment);
            if (fragment.View?.Parent is ViewGroup parent) parent.RemoveView(fragment.View);
            fragment.View = null;
        }

        internal void ResumeAll()
        {
            foreach (var f in _added.ToList()) f.OnResume();
        }
    }
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        bool _committed;
        internal readonly List<(bool Replace, int ContainerId, Fragment Fragment)> Ops = new List<(bool, int, Fragment)>();
        internal bool BackStack;
        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }
        FragmentTransaction Op(bool replace, int containerViewId, Fragment fragment)
        {
            Ops.Add((replace, containerViewId, fragment));
            return this;
        }
        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(false, containerViewId, fragment);
        /// <summary>
        /// The tag is dropped, so the fragment cannot be looked up by it the way FindFragmentByTag
        /// finds it on Android.
        /// </summary>
        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(false, containerViewId, fragment);
        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(true, containerViewId, fragment);
        public virtual FragmentTransaction AddToBackStack(string name)
        {
            BackStack = true;
            return this;
        }
        public virtual int Commit()
        {
            if (_committed) throw new InvalidOperationException("IllegalStateException: commit already called");
            _committed = true;
            StandIn.Host.Post(() => _manager.Execute(this));
            // Returns 0 in every case; Android returns the back stack entry's identifier when
            // AddToBackStack was called and a negative number otherwise.
            return 0;
        }
    }
    public class Fragment : Java.Lang.Object
    {
        internal ViewGroup Container;
        public Bundle Arguments { get; set; }
        public Context Context { get; internal set; }
        public FragmentActivity Activity { get; internal set; }
        public View View { get; internal set; }
        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Intent data) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void StartActivity(Intent intent) => StandIn.Host.StartActivity(Activity, intent, -1, null);
        public void StartActivityForResult(Intent intent, int requestCode) => StandIn.Host.StartActivity(Activity, intent, requestCode, this);
        public AndroidX.Activity.Result.ActivityResultLauncher RegisterForActivityResult(AndroidX.Activity.Result.Contract.ActivityResultContract contract, AndroidX.Activity.Result.IActivityResultCallback callback) =>
            new StandIn.ResultLauncher { Fragment = this, Callback = callback };
    }
    public class DialogFragment : Fragment
    {
        internal Android.App.Dialog Dialog;
        public virtual void Dismiss() => Dialog?.Dismiss();
        public virtual void OnDismiss(IDialogInterface dialog) { }
        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog { Context = Activity };
        /// <summary>Shows the fragment's dialog, its view as the content, on the main thread after the caller returns.</summary>
        public virtual void Show(FragmentManager manager, string tag) => StandIn.Host.Post(() => manager.Attach(this, null));
    }
    /// <summary>Pages of fragments; the pager attaches every page's fragment when it gets the adapter.</summary>
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        internal readonly FragmentManager Manager;
        protected FragmentPagerAdapter(FragmentManager fm) { Manager = fm; }
        public abstract int Count { get; }
        public abstract Fragment GetItem(int position);
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }
}
namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object { }
    /// <summary>Shows the page at CurrentItem; a fragment adapter's pages are attached to its fragment manager here.</summary>
    public class ViewPager : Android.Views.ViewGroup
    {
        PagerAdapter _adapter;
        int _current;
        internal readonly List<AndroidX.Fragment.App.Fragment> Pages = new List<AndroidX.Fragment.App.Fragment>();
        internal Google.Android.Material.Tabs.TabLayout Tabs;
        public ViewPager(Context context) : base(context) { }
        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is AndroidX.Fragment.App.FragmentPagerAdapter old)
                {
                    foreach (var f in Pages.Where(f => f != null)) old.Manager.Detach(f);
                }
                Pages.Clear();
                _adapter = value;
                if (value is AndroidX.Fragment.App.FragmentPagerAdapter pages)
                {
                    for (int i = 0; i < pages.Count; i++)
                    {
                        var f = pages.GetItem(i);
                        Pages.Add(f);
                        if (f != null) pages.Manager.Attach(f, this);
                    }
                }
                _current = Math.Max(0, Math.Min(_current, Pages.Count - 1));
                Tabs?.Populate();
            }
        }
        public int CurrentItem
        {
            get => _current;
            set => Select(value, true);
        }
        internal string PageTitle(int position) => (_adapter as AndroidX.Fragment.App.FragmentPagerAdapter)?.GetPageTitleFormatted(position)?.ToString();
        internal void Select(int position, bool tellTabs)
        {
            _current = Math.Max(0, Math.Min(position, Pages.Count - 1));
            if (tellTabs) Tabs?.SelectFromPager(_current);
        }
        internal override bool Shows(View child) => _current < Pages.Count && Pages[_current]?.View == child;
    }
}
namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Both setters do nothing here, so no up or home icon appears; on Android they change what
        /// the action bar shows.
        /// </summary>
        public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public virtual void SetDisplayShowHomeEnabled(bool showHome) { }
    }
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar _actionBar;
        internal AndroidX.AppCompat.Widget.Toolbar SupportToolbar;
        public virtual ActionBar SupportActionBar => _actionBar;
        /// <summary>The toolbar becomes the action bar and shows the activity's label until given a title.</summary>
        public virtual void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            SupportToolbar = toolbar;
            _actionBar = toolbar == null ? null : new ActionBar();
            if (toolbar != null && toolbar.Title == null) toolbar.Title = StandIn.Host.Label(this);
        }
    }
    public class AppCompatDialog : Android.App.Dialog { }
    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog { Context = Activity };
    }
    public class AlertDialog : AppCompatDialog
    {
        public class Builder : StandIn.DialogBuilder<Builder, AlertDialog> { public Builder(Context context) : base(context) { } }
    }
    public class ActionBarDrawerToggle : Java.Lang.Object
    {
        /// <summary>
        /// Every argument is ignored and SyncState does nothing, so no drawer indicator is shown or
        /// kept in sync as it is on Android.
        /// </summary>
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
        internal bool HasNavigationHandler => NavigationClick != null;
        internal void RaiseNavigationClick() => NavigationClick?.Invoke(this, new NavigationClickEventArgs());
    }
    public class AppCompatSeekBar : Android.Widget.SeekBar { public AppCompatSeekBar(Context context) : base(context) { } }
    public class AppCompatTextView : Android.Widget.TextView { public AppCompatTextView(Context context) : base(context) { } }
}
namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// A list without recycling: each layout pass (on the main thread, after SetAdapter or NotifyDataSetChanged) makes a
    /// holder for every position, keeping the one already there when its view type is the same, and binds it.
    /// </summary>
    public class RecyclerView : Android.Views.ViewGroup
    {
        Adapter _adapter;
        List<ViewHolder> _holders = new List<ViewHolder>();
        int _layoutPosted;
        public RecyclerView(Context context) : base(context) { }
        public abstract class LayoutManager : Java.Lang.Object { }
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            internal int ItemViewType;
        }
        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Lists = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public void NotifyDataSetChanged()
            {
                RecyclerView[] lists;
                lock (Lists) lists = Lists.ToArray();
                foreach (var list in lists) list.RequestLayout();
            }
        }
        internal IReadOnlyList<ViewHolder> Holders => _holders;
        /// <summary>
        /// The layout manager is ignored: a layout pass adds the items as children in adapter
        /// order, whatever orientation or reverseLayout the LinearLayoutManager was given.
        /// </summary>
        public virtual void SetLayoutManager(LayoutManager layout) { }
        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                lock (_adapter.Lists) _adapter.Lists.Remove(this);
                RemoveAllViews();
                _holders = new List<ViewHolder>();
            }
            _adapter = adapter;
            if (adapter == null) return;
            lock (adapter.Lists) adapter.Lists.Add(this);
            adapter.OnAttachedToRecyclerView(this);
            RequestLayout();
        }
        /// <summary>
        /// Does nothing here; Android scrolls the list so that the position is shown.
        /// </summary>
        public virtual void ScrollToPosition(int position) { }

        internal void RequestLayout()
        {
            if (System.Threading.Interlocked.Exchange(ref _layoutPosted, 1) == 0) StandIn.Host.Post(LayoutPass);
        }

        void LayoutPass()
        {
            System.Threading.Interlocked.Exchange(ref _layoutPosted, 0);
            var adapter = _adapter;
            if (adapter == null) return;
            var holders = new List<ViewHolder>();
            var fresh = new List<ViewHolder>();
            int count = adapter.ItemCount;
            for (int i = 0; i < count; i++)
            {
                int type = adapter.GetItemViewType(i);
                var holder = i < _holders.Count && _holders[i].ItemViewType == type ? _holders[i] : null;
                if (holder == null)
                {
                    holder = adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                    fresh.Add(holder);
                }
                adapter.OnBindViewHolder(holder, i);
                holders.Add(holder);
            }
            RemoveAllViews();
            foreach (var h in holders)
            {
                if (h.ItemView.Parent is ViewGroup old) old.RemoveView(h.ItemView);
                AddView(h.ItemView);
            }
            _holders = holders;
            foreach (var h in fresh) adapter.OnViewAttachedToWindow(h);
        }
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
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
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
