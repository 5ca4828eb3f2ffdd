/*
 * Shows the user's most recent submissions across all forms, each with its creation time and
 * display items, and raises ItemClick with the tapped submission. LoadAsync fetches the
 * submissions and then loads each distinct form once. From each form it collects, keyed by form
 * ID, the IDs of the questions whose "list" option is true. It then refreshes the list and raises
 * Loaded. Binding looks up that map by each submission's form, sets the title and colour stripe,
 * and lets the holder rebuild its detail rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Data;
using Forms.Data.Entities.Models;
using Forms.Mobile.Droid.Extensions;
using static Forms.Mobile.Droid.Resource;

namespace Forms.Mobile.Droid.Adapters
{
    class RecentSubmissionAdapter : RecyclerView.Adapter
    {
        private List<SubmissionOverviewModel> _submissions;
        /// <summary>
        /// Maps a form ID to the IDs of that form's questions whose "list" option is true.
        /// </summary>
        private Dictionary<int, List<int>> _displayProperties;
        private readonly int _userID;

        public event EventHandler<RecentSubmissionAdapterClickEventArgs> ItemClick;
        public event EventHandler<EventArgs> Loaded;

        /// <summary>
        /// Falls back to 0 when the list is null.
        /// </summary>
        public int SubmissionCount => _submissions?.Count ?? 0;

        public RecentSubmissionAdapter(int userID)
        {
            _submissions = new List<SubmissionOverviewModel>();
            _displayProperties = new Dictionary<int, List<int>>();
            _userID = userID;
        }

        public async Task LoadAsync()
        {
            // A fresh dictionary on every load, so forms from an earlier load neither linger nor
            // cause a duplicate-key error in the Add below.
            _displayProperties = new Dictionary<int, List<int>>();
            _submissions = await DatabaseManager.Database.Submissions.GetRecentSubmissionsForUserAsync(_userID, 10);

            // Distinct means each form is fetched and added only once, even when several recent
            // submissions share it.
            foreach (var formID in _submissions.Select(s => s.FormID).Distinct())
            {
                var form = await DatabaseManager.Database.Forms.Get(formID);
                // A question counts when it has a non-blank "list" option that bool.Parse reads as
                // true. The texts "true" and "false" parse in any letter case, while any other
                // text throws FormatException.
                var displayProperties = form.Groups.SelectMany(s => s.Questions.Where(q => q.Options.ContainsKey("list") && !string.IsNullOrWhiteSpace(q.Options["list"]) && bool.Parse(q.Options["list"]))).Select(s => s.FormQuestionID).ToList();
                _displayProperties.Add(formID, displayProperties);
            }

            NotifyDataSetChanged();
            // Raised after the refresh, so listeners already see the new SubmissionCount.
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Layout.recent_item, parent, false);
            return new RecentSubmissionAdapterViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = _submissions[position];
            var viewholder = viewHolder as RecentSubmissionAdapterViewHolder;
            // Every loaded submission's form ID was added during LoadAsync, so this lookup finds
            // an entry for the loaded data.
            viewholder.DisplayProperties = _displayProperties[item.FormID];
            viewholder.Title.Text = item.Title;
            viewholder.SetSubmission(item);
            if (!string.IsNullOrWhiteSpace(item.IconColor))
            {
                viewholder.Theme.SetBackgroundColor(Color.ParseColor("#" + item.IconColor));
            }
            else
            {
                // A blank colour clears the stripe, so a recycled holder does not keep the earlier
                // item's colour.
                viewholder.Theme.SetBackgroundColor(Color.Transparent);
            }
        }

        public override int ItemCount => _submissions.Count;

        private void OnClick(RecentSubmissionAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    public class RecentSubmissionAdapterViewHolder : RecyclerView.ViewHolder
    {
        public List<int> DisplayProperties { get; set; }
        public ImageView Icon { get; set; }
        public TextView Date { get; set; }
        public TextView Title { get; set; }
        public View Theme { get; set; }
        public SubmissionOverviewModel Submission { get; private set; }

        public RecentSubmissionAdapterViewHolder(View itemView, Action<RecentSubmissionAdapterClickEventArgs> clickListener) : base(itemView)
        {
            DisplayProperties = new List<int>();
            Icon = itemView.FindViewById<ImageView>(Resource.Id.Icon);
            Date = itemView.FindViewById<TextView>(Resource.Id.Date);
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            Theme = itemView.FindViewById(Resource.Id.Theme);
            itemView.Click += (sender, e) => { clickListener(new RecentSubmissionAdapterClickEventArgs { Submission = Submission }); };
        }

        public void SetSubmission(SubmissionOverviewModel submissionOverview)
        {
            Submission = submissionOverview;

            // The rows are rebuilt from scratch on each bind because a recycled holder still has
            // the previous submission's rows.
            var container = ItemView.FindViewById<LinearLayout>(Resource.Id.Container);
            container.RemoveAllViews();
            // The creation time always comes first, formatted as day, short month name, four-digit
            // year and 24-hour time.
            AddDisplayItem("Created", submissionOverview.CreatedDate.ToString("dd MMM yyyy HH:mm"));
            foreach (var property in submissionOverview.DisplayItems)
            {
                AddDisplayItem(property.Question, property.Value);
            }
        }

        /// <summary>
        /// Adds one vertical block, a bold light-gray label above a dark-gray value, to the
        /// Container layout.
        /// </summary>
        private void AddDisplayItem(string name, string value)
        {
            var layoutparams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // With a weight of 1, every block gets an equal share of the container's spare space
            // along its orientation.
            layoutparams.Weight = 1f;
            var group = new LinearLayout(ItemView.Context);
            group.LayoutParameters = layoutparams;
            group.Orientation = Orientation.Vertical;


            var nameText = new TextView(ItemView.Context);
            nameText.Text = name;
            nameText.TextSize = ItemView.Context.Dip(5);
            nameText.SetTextColor(Color.LightGray);
            nameText.SetTypeface(nameText.Typeface, TypefaceStyle.Bold);
            group.AddView(nameText);

            var valueText = new TextView(ItemView.Context);
            valueText.Text = value;
            valueText.SetTextColor(Color.DarkGray);
            group.AddView(valueText);

            var container = ItemView.FindViewById<LinearLayout>(Resource.Id.Container);
            container.AddView(group);
        }
    }

    public class RecentSubmissionAdapterClickEventArgs : EventArgs
    {
        public SubmissionOverviewModel Submission { get; set; }
    }
}
