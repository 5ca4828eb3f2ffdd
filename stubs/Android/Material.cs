// Stand-in for the Material components library (Google.Android.Material), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs; with a pager, its page titles make the tabs and the selected tab follows its current page.</summary>
    public class TabLayout : global::Android.Widget.FrameLayout
    {
        readonly List<Tab> _tabs = new List<Tab>();
        AndroidX.ViewPager.Widget.ViewPager _pager;
        /// <summary>
        /// TabLayout derives from FrameLayout here, whereas the Material TabLayout is a
        /// HorizontalScrollView.
        /// </summary>
        public TabLayout(Context context) : base(context) { }
        public class Tab : Java.Lang.Object
        {
            internal TabLayout Owner;
            internal string Text;
            public int Position { get; internal set; }
            public Tab SetText(string text) { Text = text; return this; }
            public void Select() => Owner?.SelectTab(this, true);
        }
        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public event EventHandler<TabSelectedEventArgs> TabSelected;
        internal IReadOnlyList<Tab> Tabs => _tabs;
        internal Tab Selected { get; private set; }
        public Tab NewTab() => new Tab { Owner = this };
        /// <summary>The first tab added is selected.</summary>
        public void AddTab(Tab tab)
        {
            tab.Owner = this;
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            if (Selected == null) SelectTab(tab, true);
        }
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            _pager = viewPager;
            viewPager.Tabs = this;
            Populate();
        }
        internal void Populate()
        {
            _tabs.Clear();
            Selected = null;
            for (int i = 0; i < _pager.Pages.Count; i++)
            {
                var tab = NewTab().SetText(_pager.PageTitle(i));
                tab.Position = i;
                _tabs.Add(tab);
            }
            if (_tabs.Count > 0) SelectTab(_tabs[Math.Min(_pager.CurrentItem, _tabs.Count - 1)], false);
        }
        internal void SelectFromPager(int position)
        {
            if (position < _tabs.Count) SelectTab(_tabs[position], false);
        }
        void SelectTab(Tab tab, bool movePager)
        {
            if (Selected == tab) return;
            Selected = tab;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (movePager) _pager?.Select(tab.Position, false);
        }
    }
}
namespace Google.Android.Material.Navigation
{
    /// <summary>The drawer's navigation: its menu from app:menu, its header from app:headerLayout.</summary>
    public class NavigationView : global::Android.Widget.FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public class NavigationItemSelectedEventArgs : EventArgs { public IMenuItem MenuItem { get; set; } public bool Handled { get; set; } = true; }
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public global::Android.Content.Res.ColorStateList ItemIconTintList { get; set; }
        public IMenu Menu { get; internal set; } = new StandIn.Menu();
        internal readonly List<View> Headers = new List<View>();
        public View GetHeaderView(int index) => index < Headers.Count ? Headers[index] : null;
        internal void Select(IMenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs { MenuItem = item });
    }
}
namespace Google.Android.Material.AppBar
{
    public class CollapsingToolbarLayout : global::Android.Widget.FrameLayout { public CollapsingToolbarLayout(Context context) : base(context) { } }
}
namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetBehavior : Java.Lang.Object
    {
        public const int StateExpanded = 3;
        public bool SkipCollapsed { get; set; }
        /// <summary>
        /// State and SkipCollapsed only store their values here, whereas the Material behavior
        /// moves the sheet when State is set.
        /// </summary>
        public int State { get; set; }
    }
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog { public BottomSheetBehavior Behavior { get; } = new BottomSheetBehavior(); }
    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new BottomSheetDialog { Context = Activity };
    }
}
