/*
 * Shows a scheduled job, read by its ScheduleID extra, with a tab bar tied to a pager.
 * LoadTabsAsync reads the job and the schedule's record, then sets a new JobFragmentAdapter on the
 * main thread. Each IJobListener callback runs LoadTabsAsync again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using AndroidX.ViewPager.Widget;
using Forms.Data.Entities;
using Forms.Mobile.Droid.Adapters;
using Google.Android.Material.Tabs;

namespace Forms.Mobile.Droid.Activities
{
    /// <summary>
    /// A scheduled job in three tabs: details, workflow and documents. The tabs are built again
    /// whenever the job's state changes, so the workflow tab follows the job's workflow run.
    /// </summary>
    [Activity(Label = "Job", Theme = "@style/AppTheme")]
    public class JobActivity : BaseActivity, IJobListener
    {
        /// <summary>
        /// Taken from the ScheduleID extra; it is 0 when the extra is missing.
        /// </summary>
        private int _scheduleID;
        private ViewPager _pager;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.activity_job);
            base.OnCreate(savedInstanceState);

            _scheduleID = Intent.GetIntExtra("ScheduleID", 0);
            SetToolbarTitle(Intent.GetStringExtra("Title"));

            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Toolbar.NavigationClick += (s, e) => Finish();

            _pager = FindViewById<ViewPager>(Resource.Id.pager);
            FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(_pager);

            await LoadTabsAsync();
        }

        private async Task LoadTabsAsync()
        {
            var job = await JobEntity.GetForScheduleAsync(_scheduleID);
            var record = await JobRecordEntity.GetAsync(_scheduleID);
            // The workflow run is taken from the record's first submission. It is null when there
            // is no record or the record has no submissions.
            var workflowSubmissionID = record?.Submissions.FirstOrDefault()?.SubmissionID;

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // The selected tab is kept across the adapter swap, so a state change does not
                // send the user back to the first tab.
                var current = _pager.CurrentItem;
                _pager.Adapter = new JobFragmentAdapter(_scheduleID, job.FormID, workflowSubmissionID, SupportFragmentManager, this);
                _pager.CurrentItem = current;
            });
        }

        /// <summary>
        /// The workflowSubmissionID argument is not used, because the run is read again from the
        /// record.
        /// </summary>
        public async void JobStarted(Guid workflowSubmissionID) => await LoadTabsAsync();

        public async void JobFinished() => await LoadTabsAsync();

        public async void JobCanceled() => await LoadTabsAsync();

        public async void JobReset() => await LoadTabsAsync();
    }
}
