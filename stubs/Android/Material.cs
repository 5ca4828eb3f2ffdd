// Stand-in for the Material components library (Google.Android.Material), so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Google.Android.Material.Tabs
{
    public class TabLayout : global::Android.Widget.FrameLayout
    {
        public TabLayout(Context context) : base(context) { }
        public class Tab : Java.Lang.Object
        {
            public int Position { get; internal set; }
            public Tab SetText(string text) => this;
            public void Select() { }
        }
        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public Tab NewTab() => new Tab();
        public void AddTab(Tab tab) { }
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) { }
    }
}
namespace Google.Android.Material.Navigation
{
    public class NavigationView : global::Android.Widget.FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public class NavigationItemSelectedEventArgs : EventArgs { public IMenuItem MenuItem { get; set; } public bool Handled { get; set; } = true; }
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public global::Android.Content.Res.ColorStateList ItemIconTintList { get; set; }
        public IMenu Menu { get; }
        public View GetHeaderView(int index) => null;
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
        public int State { get; set; }
    }
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog { public BottomSheetBehavior Behavior { get; } = new BottomSheetBehavior(); }
    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment { }
}
