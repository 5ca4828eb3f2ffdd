/*
 * Shows a menu screen that is either the root menu or, when started with a positive ParentID, one
 * of its sub-menus. Tapping an item opens a form, opens a link in another app, or starts another
 * instance of this activity for the item's children, so each menu level is its own activity on the
 * back stack. Only the root shows the drawer toggle and the recent-submission strip; sub-menus
 * show an up arrow that closes them. OnCreate wires the views and adapters, and OnResume loads the
 * menu, the recent submissions and the job badge each time the screen comes back to the
 * foreground.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Data;
using Forms.Data.Entities;
using Forms.Data.Services;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Adapters;
using Forms.Mobile.Droid.Core;
using Google.Android.Material.AppBar;
using Google.Android.Material.Navigation;
using System;

namespace Forms.Mobile.Droid
{
    [Activity(Label = "Formulate", Theme = "@style/AppTheme")]
    public class MainActivity : BaseActivity
    {
        DrawerLayout _drawer;
        CollapsingToolbarLayout _ctb;
        NavigationView _navigation;
        ActionBarDrawerToggle _toggle;
        MenuAdapter _menuAdapter;
        RecentSubmissionAdapter _recentSubmissions;
        /// <summary>
        /// ID of the menu node whose children this screen lists; 0 marks the root.
        /// </summary>
        int _parentID;

        protected override void OnCreate(Bundle bundle)
        {
            // The layout is set before base.OnCreate runs, so its views already exist when the
            // base class starts.
            SetContentView(Resource.Layout.Main);
            base.OnCreate(bundle);

            _ctb = FindViewById<CollapsingToolbarLayout>(Resource.Id.toolbar_layout);
            _navigation = FindViewById<NavigationView>(Resource.Id.nav_view);
            // The drawer header shows the company and user names only when a sign-in token is
            // present.
            if(Identity.Current.Token != null)
            {
                _navigation.GetHeaderView(0).FindViewById<TextView>(Resource.Id.tvCompanyName).Text = Identity.Current.Token.Company.Name;
                _navigation.GetHeaderView(0).FindViewById<TextView>(Resource.Id.tvName).Text = Identity.Current.Token.Username;
            }

            // Fills the version label with the installed package's version name.
            _navigation.FindViewById<TextView>(Resource.Id.tvVersionNumber).Text = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;

            _drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            var rvSubs = FindViewById<RecyclerView>(Resource.Id.rvRecent);
            // Recent submissions scroll horizontally, while the menu is a vertical list.
            rvSubs.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
            var rvMenu = FindViewById<RecyclerView>(Resource.Id.rvMenu);
            rvMenu.SetLayoutManager(new LinearLayoutManager(this));

            // The recent strip stays hidden until the adapter's Loaded event finds at least one
            // submission.
            FindViewById(Resource.Id.llRecent).Visibility = Android.Views.ViewStates.Gone;

            // A missing extra gives 0, so a plain launch opens the root menu.
            _parentID = Intent.GetIntExtra("ParentID", 0);

            _navigation.NavigationItemSelected += _navigation_NavigationItemSelected;
            // Setting the tint list to null lets the menu icons keep their own colours instead of
            // taking the theme tint.
            _navigation.ItemIconTintList = null;
            _navigation.Menu.FindItem(Resource.Id.joblist).SetVisible(true);
            // The live statistics entry appears only for users whose token has the "live_view"
            // role.
            _navigation.Menu.FindItem(Resource.Id.livestats).SetVisible(Identity.Current.Token.InRole("live_view"));
            _navigation.Menu.SetGroupVisible(Resource.Id.libraries, false);

            if (_parentID > 0)
            {
                // A sub-menu takes its title and description from the tapped item. It shows an up
                // arrow, and clicking the arrow finishes this screen to return to the parent menu.
                SetToolbarTitle(Intent.GetStringExtra("Title"));
                SetToolbarDescription(Intent.GetStringExtra("Description"));
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                Toolbar.NavigationClick += (s, e) =>
                {
                    Finish();
                };
            }
            else
            {
                // On the root, the toolbar gets the drawer toggle instead. SyncState makes the
                // icon match the drawer's current open or closed state.
                _toggle = new ActionBarDrawerToggle(this, _drawer, Toolbar, Resource.String.open_drawer, Resource.String.close_drawer);
                _toggle.DrawerIndicatorEnabled = true;
                _toggle.SyncState();
            }

            // The adapter gets the parent ID and the user's groups; OnResume loads its items
            // later.
            _menuAdapter = new MenuAdapter(_parentID, Identity.Current.Token.Groups);
            _menuAdapter.ItemClick += async (s, e) =>
             {
                 // There are three cases. An item with a template opens that form, an item with a
                 // "uri" property opens the link, and any other item opens its children as a
                 // sub-menu.
                 if (e.NavigationItem.TemplateID.HasValue)
                 {
                     // The workflow lookup is awaited before the form screen starts, so its result
                     // can travel in the intent.
                     bool isWorkflow = await FormEntity.IsFormWorkflow(e.NavigationItem.TemplateID.Value);

                     //Show form
                     var intent = new Intent(this, typeof(FormSubmissionActivity));
                     intent.PutExtra("Title", e.NavigationItem.Title);
                     intent.PutExtra("Description", e.NavigationItem.Description);
                     intent.PutExtra("FormID", e.NavigationItem.TemplateID.Value);
                     intent.PutExtra("NavigationID", e.NavigationItem.ID);
                     intent.PutExtra("IsWorkflow", isWorkflow);
                     StartActivity(intent);
                 }
                 else if(e.NavigationItem.Properties.ContainsKey("uri"))
                 {
                     // StartActivity throws when no installed app can handle the link, and the
                     // catch shows a dialog instead of letting the app crash.
                     try
                     {
                         var url = e.NavigationItem.Properties["uri"];
                         Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                         StartActivity(i);
                     }
                     catch (Exception)
                     {
                         // The Close button's empty handler only lets the dialog dismiss.
                         new AndroidX.AppCompat.App.AlertDialog.Builder(this)
                             .SetTitle("Unknown Link")
                             .SetIcon(Android.Resource.Drawable.IcMenuInfoDetails)
                             .SetMessage("This device does not know how to open this link.\n\nDoes this device have all required applications installed?")
                             .SetNegativeButton("Close", (o, ev) =>
                             {

                             }).Show();
                     }
                 }
                 else
                 {
                     //show sub menu
                     var intent = new Intent(this, typeof(MainActivity));
                     intent.PutExtra("Title", e.NavigationItem.Title);
                     intent.PutExtra("Description", e.NavigationItem.Description);
                     // The tapped item's ID becomes the new screen's ParentID, so that screen
                     // lists the item's children.
                     intent.PutExtra("ParentID", e.NavigationItem.ID);
                     StartActivity(intent);
                 }
             };
            rvMenu.SetAdapter(_menuAdapter);

            // Recent submissions exist only on the root. In a sub-menu _recentSubmissions stays
            // null, and OnResume checks for that.
            if (_parentID == 0 )
            {
                _recentSubmissions = new RecentSubmissionAdapter(Identity.Current.UserID);
                _recentSubmissions.ItemClick += (s, e) =>
                {
                    //Show form
                    var intent = new Intent(this, typeof(FormActivity));
                    // The submission ID is passed as a string, while the form ID stays an int.
                    intent.PutExtra("SubmissionID", e.Submission.SubmissionID.ToString());
                    intent.PutExtra("Title", e.Submission.Title);
                    intent.PutExtra("Description", e.Submission.Description);
                    intent.PutExtra("FormID", e.Submission.FormID);
                    StartActivity(intent);
                };
                _recentSubmissions.Loaded += (s, e) =>
                {
                    // Hides the progress bar and shows the strip only when it holds submissions;
                    // with 0 submissions the strip stays gone.
                    FindViewById(Resource.Id.pbRecent).Visibility = Android.Views.ViewStates.Gone;
                    FindViewById(Resource.Id.llRecent).Visibility = _recentSubmissions.SubmissionCount == 0 ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                };
                rvSubs.SetAdapter(_recentSubmissions);

                FindViewById(Resource.Id.llRecentSubmissions).Visibility = Android.Views.ViewStates.Visible;
                FindViewById(Resource.Id.libraries).Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                // Sub-menus hide the recent-submissions and libraries sections.
                FindViewById(Resource.Id.llRecentSubmissions).Visibility = Android.Views.ViewStates.Gone;
                FindViewById(Resource.Id.libraries).Visibility = Android.Views.ViewStates.Gone;
            }
        }

        void NavigateToJobList()
        {
            var intent = new Intent(this, typeof(JobListActivity));
            // Each drawer destination is started with the NewTask flag.
            intent.AddFlags(ActivityFlags.NewTask);
            StartActivity(intent);
        }

        private void _navigation_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var menuItem = e.MenuItem;
            switch(menuItem.ItemId)
            {
                case Resource.Id.joblist:
                    NavigateToJobList();
                    break;
                case Resource.Id.sync:
                    var syncIntent = new Intent(this, typeof(SyncActivity));
                    syncIntent.AddFlags(ActivityFlags.NewTask);
                    StartActivity(syncIntent);
                    break;
                case Resource.Id.livestats:
                    var liveStatsIntent = new Intent(this, typeof(LiveFormsActivity));
                    liveStatsIntent.AddFlags(ActivityFlags.NewTask);
                    StartActivity(liveStatsIntent);
                    break;
                case Resource.Id.menu_logout:
                    var token = Identity.Current.Token as Token;
                    // The token is logged out before the login screen starts.
                    token.Logout(this);

                    var intent = new Intent(this, typeof(LoginActivity));
                    // ClearTop and NewTask, together with FinishAffinity, close this screen and
                    // the activities below it in its task, so Back cannot return to the menu after
                    // logout.
                    intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    StartActivity(intent);
                    FinishAffinity();
                    break;
                case Resource.Id.cloneDBMenuItem:
                    // Copies the database through CopyToPublic, then confirms with a short toast.
                    DatabaseManager.Database.CopyToPublic();
                    Android.Widget.Toast.MakeText(this, "Database cloned.", Android.Widget.ToastLength.Short).Show();
                    break;
            }
        }

        /// <summary>
        /// Runs on every return to the foreground, so the title, menu, recent submissions and job
        /// count pick up changes made on other screens. Because the method is async void, the loads
        /// finish after OnResume has returned.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            if (_parentID == 0)
            {
                // Only the root takes its title and description from the stored application
                // settings; sub-menus keep the ones from the intent.
                var name = await DatabaseManager.Database.Settings.Get(Settings.Application);
                var desc = await DatabaseManager.Database.Settings.Get(Settings.ApplicationDescription);
                SetToolbarTitle(name.Value);
                SetToolbarDescription(desc.Value);
            }

            // Any failure while loading is caught and ignored, and the views stay as they were.
            try
            {
                var hasMenuItems = await _menuAdapter.LoadAsync();
                // The library placeholder shows only when LoadAsync reports no menu items.
                FindViewById(Resource.Id.llLibrary).Visibility = hasMenuItems ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;

                // Recent submissions show on the root menu only (null in a sub-menu).
                if (_recentSubmissions != null)
                {
                    await _recentSubmissions.LoadAsync();
                }

                var jobCount = await JobEntity.GetJobCountForUserAsync();
                // Writes the count into the badge inside the job list item's action view; for
                // example, 3 jobs shows "3".
                _navigation.Menu.FindItem(Resource.Id.joblist).ActionView.FindViewById<TextView>(Resource.Id.job_badge).Text = $"{jobCount}";
            }
            catch(Exception)
            {
            }
        }
    }
}
