/*
 * Lists the current user's submissions for a single form, either those belonging to a workflow
 * submission or those reached through a navigation item, and raises ItemClick with the tapped
 * submission. LoadAsync loads the form, picks the submission source, collects the IDs of questions
 * whose "list" option is true, refreshes the list and raises Loaded. Each bound holder shows a
 * sync-state icon, the creation time and the submission's display items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Common.Forms;
using Forms.Data;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Forms.Mobile.Droid.Extensions;
using static Forms.Mobile.Droid.Resource;


namespace Forms.Mobile.Droid.Adapters
{
    class SubmissionAdapter : RecyclerView.Adapter
    {
        private FormEntity _form;
        private List<SubmissionOverviewModel> _submissions;
        private List<int> _displayProperties;
        private readonly int _formID;
        private readonly int _userID;
        private readonly int? _navigationID;
        /// <summary>
        /// When non-blank, this takes precedence over the navigation ID in LoadAsync.
        /// </summary>
        private readonly string _workflowSubmissionID;

        public event EventHandler Loaded;
        public event EventHandler<SubmissionAdapterClickEventArgs> ItemClick;

        public int SubmissionCount => _submissions?.Count ?? 0;

        public SubmissionAdapter(int formID, int userID, int? navigationID = default, string workflowSubmissionID = default)
        {
            _submissions = new List<SubmissionOverviewModel>();
            _formID = formID;
            _userID = userID;
            _navigationID = navigationID;
            _workflowSubmissionID = workflowSubmissionID;
        }

        /// <summary>
        /// Must complete before the list can show anything; until then ItemCount is 0 and _form is
        /// null.
        /// </summary>
        public async Task LoadAsync()
        {
            _form = await FormEntity.GetAsync(_formID);
            if (!string.IsNullOrWhiteSpace(_workflowSubmissionID))
            {
                _submissions = await _form.GetSubmissionsForWorkflowAsync(_workflowSubmissionID, _userID);
            }
            else
            {
                // Without a workflow submission ID, a navigation ID is required, because Value on
                // a null navigationID throws InvalidOperationException.
                _submissions = await _form.GetSubmissionsAsync(_navigationID.Value, _userID);
            }

            // A question is included only when its "list" option is non-blank and parses as true;
            // any text other than true or false throws.
            _displayProperties = _form.Groups.SelectMany(s => s.Questions.Where(q => q.Options.ContainsKey("list") && !string.IsNullOrWhiteSpace(q.Options["list"]) && bool.Parse(q.Options["list"]))).Select(s => s.FormQuestionID).ToList();

            NotifyDataSetChanged();

            // Raised after the refresh, so SubmissionCount already reflects the loaded list.
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Layout.submission_item, parent, false);
            return new SubmissionAdapterViewHolder(itemView, OnClick);
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = _submissions[position];
            var viewholder = viewHolder as SubmissionAdapterViewHolder;
            // All rows share this one list, since they all belong to the same form.
            viewholder.DisplayProperties = _displayProperties;
            viewholder.SetSubmission(item);
        }

        public override int ItemCount => _submissions.Count;

        private void OnClick(SubmissionAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    public class SubmissionAdapterViewHolder : RecyclerView.ViewHolder
    {
        public List<int> DisplayProperties { get; set; }
        public ImageView Icon { get; set; }
        public TextView Date { get; set; }
        public TextView Title { get; set; }
        public SubmissionOverviewModel Submission { get; private set; }

        public SubmissionAdapterViewHolder(View itemView, Action<SubmissionAdapterClickEventArgs> clickListener) : base(itemView)
        {
            DisplayProperties = new List<int>();
            Icon = itemView.FindViewById<ImageView>(Resource.Id.Icon);
            Date = itemView.FindViewById<TextView>(Resource.Id.Date);
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            itemView.Click += (sender, e) => { clickListener(new SubmissionAdapterClickEventArgs { Submission = Submission }); };
        }

        public void SetSubmission(SubmissionOverviewModel submissionOverview)
        {
            Submission = submissionOverview;

            // A sync date takes precedence over completion: a synced submission shows the mobile
            // icon, an unsynced complete one shows the done icon, and any other submission shows
            // the sync icon.
            Icon.SetImageResource(submissionOverview.SyncDate.HasValue ? Drawable.ic_mobile_24dp_blue : submissionOverview.Complete ? Drawable.ic_done_black_24dp : Drawable.ic_sync_98x90_orange);

            var container = ItemView.FindViewById<LinearLayout>(Resource.Id.Container);
            // Cleared first because a recycled holder still holds the previous submission's rows.
            container.RemoveAllViews();
            AddDisplayItem("Created", submissionOverview.CreatedDate.ToString("dd MMM yyyy HH:mm"));
            // When DisplayItems is null, only the Created row is shown.
            if (submissionOverview.DisplayItems != null)
            {
                foreach (var property in submissionOverview.DisplayItems)
                {
                    AddDisplayItem(property.Question, property.Value);
                }
            }
        }

        /// <summary>
        /// Builds one vertical block, a bold label above its value, and appends it to Container; a
        /// weight of 1 gives each block an equal share of the spare space.
        /// </summary>
        private void AddDisplayItem(string name, string value)
        {
            var layoutparams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layoutparams.Weight = 1f;
            var group = new LinearLayout(ItemView.Context);
            group.LayoutParameters = layoutparams;
            group.Orientation = Orientation.Vertical;


            var nameText = new TextView(ItemView.Context);
            nameText.Text = name;
            nameText.TextSize = ItemView.Context.Dip(5);
            nameText.SetTypeface(nameText.Typeface, Android.Graphics.TypefaceStyle.Bold);
            group.AddView(nameText);

            var valueText = new TextView(ItemView.Context);
            valueText.Text = value;
            group.AddView(valueText);

            var container = ItemView.FindViewById<LinearLayout>(Resource.Id.Container);
            container.AddView(group);
        }
    }

    public class SubmissionAdapterClickEventArgs : EventArgs
    {
        public SubmissionOverviewModel Submission { get; set; }
    }
}
