/*
 * Shows the signed-in user's jobs in a RecyclerView, sorted by start date, and raises JobClicked
 * when a row is tapped. LoadJobsAsync replaces the job list and posts a refresh to the main
 * thread. OnCreateViewHolder gives each JobItemHolder the adapter's OnClick, and OnBindViewHolder
 * hands the holder its job. The holder keeps the bound job's IDs in fields that its single click
 * handler reads, so a tap reports whichever job was bound last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Forms.Data;
using Forms.Data.Entities.Models;
using Forms.Data.Services;
using static Forms.Mobile.Droid.Resource;

namespace Forms.Mobile.Droid.Adapters
{
    public class JobAdapter : RecyclerView.Adapter
    {
        public event EventHandler<JobItemClickedEvent> JobClicked;


        /// <summary>
        /// Replaced wholesale by LoadJobsAsync; it starts empty, so ItemCount is 0 before the first
        /// load.
        /// </summary>
        private List<JobOverviewModel> _jobs;
        public override int ItemCount => _jobs.Count;

        public JobAdapter()
        {
            _jobs = new List<JobOverviewModel>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast holds because OnCreateViewHolder only ever creates JobItemHolder instances.
            var viewHolder = holder as JobItemHolder;
            var job = _jobs[position];
            viewHolder.Set(job);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.FromContext(parent.Context).Inflate(Layout.job_item, parent, false);
            return new JobItemHolder(view, OnClick);
        }

        /// <summary>
        /// Returns true when at least one job was found for the current user and the optional
        /// search text.
        /// </summary>
        public async Task<bool> LoadJobsAsync(string search = null)
        {
            var jobs = await DatabaseManager.Database.Jobs.GetJobsForAsync(Identity.Current.UserID, search);

            // Jobs with earlier start dates come first; for example, jobs starting on the 3rd and
            // the 1st bind at positions 1 and 0.
            _jobs = jobs.OrderBy(o => o.StartDate).ToList();
            // The refresh is posted to the main thread because RecyclerView must be notified on
            // the UI thread, while this method may resume on another thread after the await.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { NotifyDataSetChanged(); });

            return _jobs.Any();
        }

        void OnClick(JobItemClickedEvent args) => JobClicked?.Invoke(this, args);
    }

    public class JobItemClickedEvent : EventArgs
    {
        public int JobID { get; set; }
        public int ScheduleID { get; set; }
        public string Title { get; set; }
    }

    public class JobItemHolder : RecyclerView.ViewHolder
    {
        public TextView Date { get; set; }
        public TextView JobNumber { get; set; }
        public TextView Title { get; set; }
        public View JobColour { get; set; }
        public LinearLayout Info { get; set; }

        private int _jobID;
        private int _scheduleID;
        private Action<JobItemClickedEvent> _jobClicked;

        public JobItemHolder(View itemView, Action<JobItemClickedEvent> jobClickedListener) : base(itemView)
        {
            Date = itemView.FindViewById<TextView>(Resource.Id.Date);
            JobNumber = ItemView.FindViewById<TextView>(Resource.Id.JobNumber);
            Title = ItemView.FindViewById<TextView>(Resource.Id.Title);
            Info = ItemView.FindViewById<LinearLayout>(Resource.Id.Info);
            JobColour = ItemView.FindViewById(Resource.Id.JobColour);
            _jobClicked = jobClickedListener;

            // The handler is attached once per holder and reads the fields at tap time, so it uses
            // the values from the latest Set call rather than those present at construction.
            ItemView.Click += (s, e) => { _jobClicked.Invoke(new JobItemClickedEvent() { JobID = _jobID, ScheduleID = _scheduleID, Title = Title.Text }); };
        }

        public void Set(JobOverviewModel job)
        {
            _jobID = job.JobID;
            _scheduleID = job.ScheduleID;

            Date.Text = FormatDate(job.StartDate);
            JobNumber.Text = job.JobID.ToString();
            Title.Text = job.Title;

            // Every bind starts from the default colour, so a recycled holder that showed a late
            // or completed job does not keep that colour. States without a case below keep this
            // colour.
            ItemView.SetBackgroundColor(Color.ParseColor("#FFFFFF"));

            // An inactive job takes this colour whatever its State is.
            if (job.Active == false)
            {
                ItemView.SetBackgroundColor(Color.ParseColor("#fdd8d8"));
            }
            else
            {
                switch (job.State)
                {
                    case Forms.Common.Jobs.JobStates.Late:
                        ItemView.SetBackgroundColor(Color.ParseColor("#FFF9D9"));
                        break;
                    case Forms.Common.Jobs.JobStates.Canceled:
                        ItemView.SetBackgroundColor(Color.ParseColor("#FDD8D8"));
                        break;
                    case Forms.Common.Jobs.JobStates.Complete:
                        ItemView.SetBackgroundColor(Color.ParseColor("#CDFAD4"));
                        break;
                }
            }

            // An empty colour clears the strip, so a recycled holder does not keep the previous
            // job's colour.
            if (!string.IsNullOrWhiteSpace(job.Colour))
            {
                JobColour.SetBackgroundColor(Color.ParseColor(job.Colour));
            }
            else
            {
                JobColour.SetBackgroundColor(Color.Transparent);
            }

            // A recycled holder still contains the detail rows of its previous job, so they are
            // cleared before the new ones are added.
            Info.RemoveAllViews();

            // With no details, the panel is hidden entirely rather than left as an empty box.
            Info.Visibility = job.Details.Any() ? ViewStates.Visible : ViewStates.Gone;

            foreach (var item in job.Details)
            {
                var view = LayoutInflater.FromContext(ItemView.Context).Inflate(Layout.list_item_job_details, Info, false);

                view.FindViewById<TextView>(Resource.Id.Name).Text = item.Name;
                // Values are cut to their first 30 characters, so a 45-character value shows only
                // characters 0 to 29; a null value shows as empty text.
                view.FindViewById<TextView>(Resource.Id.Value).Text = item.Value == null ? "" : item.Value.Substring(0, Math.Min(30, item.Value.Length));
                Info.AddView(view);
            }
        }

        /// <summary>
        /// Returns "Today" for the current local date, "dd MMM" within the current year (for
        /// example "05 Mar"), and "dd MMM yyyy" otherwise. The time part is ignored.
        /// </summary>
        private string FormatDate(DateTime dateTime)
        {
            if (dateTime.Date == DateTime.Today) return "Today";
            if (dateTime.Year == DateTime.Today.Year) return dateTime.ToString("dd MMM");
            return dateTime.ToString("dd MMM yyyy");
        }
    }
}
