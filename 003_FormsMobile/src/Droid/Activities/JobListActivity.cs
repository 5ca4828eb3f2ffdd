/*
 * Shows the current user's jobs in a scrolling list, with a search box and a filter dialog that
 * both refresh the list. Every refresh goes through LoadJobs. LoadJobs first updates the filter
 * label from the filter count stored for the user, then asks the adapter to load jobs matching the
 * search text. Last, on the main thread, it scrolls to the top and shows the empty-state view when
 * nothing came back. OnResume, the filter dialog's dismissal and a debounced search all trigger
 * it, and tapping a job opens the job screen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Xamarin.Forms;
using Forms.Data;
using Forms.Data.Services;
using Forms.Data.Entities.Models;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Adapters;

namespace Forms.Mobile.Droid.Activities
{
    [Activity(Label = "Jobs", Icon = "@drawable/logo", Theme = "@style/AppTheme")]
    public class JobListActivity : BaseActivity
    {
        JobAdapter _jobAdapter;
        CancellationTokenSource _searchCancellationToken;
        EditText _searchText;
        RecyclerView _jobRecycler;
        JobFiltersFragment _filters;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.job_layout);
            base.OnCreate(savedInstanceState);

            SetToolbarTitle("Jobs");
            SetToolbarDescription("Your assigned work for the coming week.");

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Toolbar.NavigationClick += (s, e) => Finish();

            // The empty-state view starts hidden, and only the first load decides whether to show
            // it.
            FindViewById(Resource.Id.noJobView).Visibility = Android.Views.ViewStates.Gone;

            _jobAdapter = new JobAdapter();
            // The job screen gets the tapped job's id, schedule id and title as extras.
            _jobAdapter.JobClicked += (s, e) =>
            {
                var intent = new Intent(this, typeof(JobActivity));
                intent.PutExtra("JobID", e.JobID);
                intent.PutExtra("ScheduleID", e.ScheduleID);
                intent.PutExtra("Title", e.Title);
                StartActivity(intent);
            };

            _jobRecycler = FindViewById<RecyclerView>(Resource.Id.jobList);
            _jobRecycler.SetLayoutManager(new LinearLayoutManager(this));
            _jobRecycler.SetAdapter(_jobAdapter);

            _filters = new JobFiltersFragment();
            // The reload after dismissal applies any filters changed in the dialog.
            _filters.Dismissed = async () =>
            {
                // This undoes the lock set when the dialog opens, so the screen can rotate again
                // once the filters are closed.
                RequestedOrientation = ScreenOrientation.FullSensor;
                await LoadJobs();
            };
            FindViewById(Resource.Id.filterView).Click += (s, e) =>
            {
                _filters.Show(SupportFragmentManager, "filters");
                RequestedOrientation = ScreenOrientation.Locked;
            };

            _searchText = FindViewById<EditText>(Resource.Id.searchEditText);
            _searchText.AfterTextChanged += (s, e) =>
            {
                // Each keystroke cancels the pending search, so only the last text typed within
                // 500 ms is searched. Typing "ab" quickly starts a wait for "a"; "b" cancels it,
                // and only one load runs, with "ab".
                if (_searchCancellationToken != null)
                    _searchCancellationToken.Cancel();

                _searchCancellationToken = new CancellationTokenSource();
                // This search's own token, since a later keystroke replaces the field.
                var cancellation = _searchCancellationToken.Token;
                Task.Run(async () =>
                {
                    try
                    {
                        // A cancelled delay throws OperationCanceledException, which is caught
                        // silently below.
                        await Task.Delay(500, cancellation);

                        // This covers a cancel that arrives just as the delay finishes.
                        if (cancellation.IsCancellationRequested)
                            return;

                        await LoadJobs();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Other search errors are only logged; the list keeps its previous
                        // contents.
                        await Log.ErrorAsync("Failed to search jobs", ex);
                    }
                }, cancellation);
            };
        }

        protected override async void OnResume()
        {
            base.OnResume();

            await LoadJobs();
        }

        async Task SetFilterState()
        {
            var cnt = await DatabaseManager.Database.Jobs.GetFilterCountForAsync(Identity.Current.UserID);

            // Examples of the label: 0 gives "Apply Filters", 1 gives "1 Filter applied", 3 gives
            // "3 Filters applied". It is posted to the main thread because LoadJobs can run on a
            // pool thread from the search.
            Device.BeginInvokeOnMainThread(() => FindViewById<TextView>(Resource.Id.filterLabelView).Text = cnt == 0 ? "Apply Filters" : $"{cnt} Filter{(cnt > 1 ? "s": "")} applied");
        }

        async Task LoadJobs()
        {
            await SetFilterState();
            // The adapter reports whether any job matched; that flag drives the empty-state view
            // below.
            var hasJobs = await _jobAdapter.LoadJobsAsync(_searchText.Text);
            
            Device.BeginInvokeOnMainThread(() =>
            {
                _jobRecycler.ScrollToPosition(0);
                FindViewById(Resource.Id.noJobView).Visibility = hasJobs ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            });
        }
    }
}
