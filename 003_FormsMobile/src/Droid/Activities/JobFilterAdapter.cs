/*
 * Shows an editable list of job filters, where each row picks a job header, a match predicate and
 * filter text. The adapter owns the list of JobFilterModel objects. Each JobFilterHolder writes
 * spinner and text changes straight into the model it is bound to, so the list is edited in place
 * and GetFilters later returns the completed entries. SetHeaders must run before rows are created
 * or filters are added, since holders and AddFilter read the header list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Data.Entities.Models;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Activities
{
    public class JobFilterAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Raised only by AddFilter, with the new count; removing a row does not raise it.
        /// </summary>
        public Action<int> FilterCountUpdated;

        private List<JobFilterModel> _filters = new List<JobFilterModel>();
        private List<string> _headers;

        public override int ItemCount => _filters.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var h = holder as JobFilterHolder;
            h.SetFilter(_filters[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.item_job_filter, parent, false);
            var holder = new JobFilterHolder(view);
            holder.SetHeaders(_headers);
            // Deletion removes the bound model object from the list, then redraws all rows so that
            // later positions shift up.
            holder.Delete = (filter) =>
            {
                _filters.Remove(filter);
                NotifyDataSetChanged();
            };

            return holder;
        }

        /// <summary>
        /// Copies the sequence but does not notify, so rows already shown keep the old data until a
        /// refresh.
        /// </summary>
        public void SetFilters(IEnumerable<JobFilterModel> filters)
        {
            _filters = filters.ToList();
        }

        public void SetHeaders(IEnumerable<string> headers)
        {
            _headers = headers.ToList();
        }

        /// <summary>
        /// Rows with a blank header or blank filter text are left out. For example, a row just
        /// added by AddFilter stays out until text is typed.
        /// </summary>
        public List<JobFilterModel> GetFilters()
        {
            return _filters.Where(w => !string.IsNullOrWhiteSpace(w.Header) && !string.IsNullOrWhiteSpace(w.Filter)).ToList();
        }

        /// <summary>
        /// The new row defaults to the first header and to Contains, so the header list must hold
        /// at least one entry.
        /// </summary>
        public void AddFilter()
        {
            this._filters.Add(new JobFilterModel
            {
                Header = _headers[0],
                Predicate = "Contains",
                UserID = Identity.Current.UserID
            });

            NotifyDataSetChanged();
            FilterCountUpdated?.Invoke(_filters.Count);
        }
    }

    /// <summary>
    /// Binds one filter row. The listeners set up in the constructor all write to whichever model
    /// SetFilter bound last, so a recycled holder edits its new row.
    /// </summary>
    public class JobFilterHolder : RecyclerView.ViewHolder
    {
        private Spinner _jobDetail;
        private List<string> _jobHeaders;

        private List<string> _predicateItems;
        private JobFilterModel _filter;

        private Spinner _predicate { get; set; }
        private EditText _filterText { get; set; }

        private TextView _delete { get; set; }

        public Action<JobFilterModel> Delete { get; set; }


        public Func<string> SelectJobDetail { get; set; }
        public Func<string> SelectPredicate { get; set; }

        public JobFilterHolder(View itemView) : base(itemView)
        {
            this._jobDetail = itemView.FindViewById<Spinner>(Resource.Id.job_detail);
            _jobDetail.ItemSelected += (s, e) =>
            {
                this._filter.Header = _jobHeaders[e.Position];
            };

            this._predicate = itemView.FindViewById<Spinner>(Resource.Id.predicate);
            // Only three predicates are offered, and their order gives the spinner positions that
            // SetFilter looks up.
            this._predicateItems = new List<string> { "Contains", "Starts", "Ends" };
            var predicateAdapter = new ArrayAdapter<string>(
                itemView.Context,
                Resource.Layout.support_simple_spinner_dropdown_item,
                _predicateItems);

            this._predicate.Adapter = predicateAdapter;
            this._predicate.ItemSelected += (s, e) =>
            {
                this._filter.Predicate = _predicateItems[e.Position];
            };

            this._filterText = itemView.FindViewById<EditText>(Resource.Id.filter);
            _filterText.AfterTextChanged += (s, e) =>
            {
                _filter.Filter = this._filterText.Text;
            };

            this._delete = itemView.FindViewById<TextView>(Resource.Id.delete);
            this._delete.Click += (s, e) =>
            {
                Delete?.Invoke(_filter);
            };
        }

        public void SetHeaders(IEnumerable<string> headers)
        {
            this._jobHeaders = headers.ToList();
            var adapter = new ArrayAdapter<string>(
                    this.ItemView.Context,
                    Resource.Layout.support_simple_spinner_dropdown_item_greybg,
                    _jobHeaders);

            this._jobDetail.Adapter = adapter;
        }

        public void SetFilter(JobFilterModel filter)
        {
            // Assigned first so that listeners reacting to the updates below write into this model
            // and not the one bound before.
            this._filter = filter;

            // A predicate or header not in the lists gives IndexOf -1, which Math.Max turns into
            // 0. For example, a Predicate of "Equals" shows as Contains.
            var predicateIndex = _predicateItems.IndexOf(filter.Predicate);
            _predicate.SetSelection(Math.Max(predicateIndex, 0));

            var jobDetailIndex = _jobHeaders.IndexOf(filter.Header);
            _jobDetail.SetSelection(Math.Max(jobDetailIndex, 0));

            this._filterText.Text = filter.Filter;
        }
    }
}
