/*
 * Lists the documents of one schedule with a read state taken from the stored ReadOn time.
 * LoadDocumentsForScheduleAsync replaces Documents from the database and posts a refresh to the
 * main thread. DocumentItemHolder, which FormDocumentAdapter also uses, inflates the document_item
 * layout. It turns a row click into the position that row was last bound to, and the adapter maps
 * that position back to its list to raise ItemClick. A click changes nothing shown here; the list
 * only changes when it is loaded again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Common.Jobs;
using Forms.Data;

namespace Forms.Mobile.Droid.Adapters
{
    /// <summary>
    /// The documents of a scheduled job, each showing whether it must be read and when it was read
    /// within the schedule.
    /// </summary>
    public class JobDocumentAdapter : RecyclerView.Adapter
    {
        private readonly int _scheduleID;

        public event EventHandler<JobDocumentClickEventArgs> ItemClick;

        /// <summary>
        /// Replaced as a whole on each load rather than changed in place; the click handler and the
        /// binding both read the current list.
        /// </summary>
        public List<JobDocumentOVModel> Documents { get; private set; } = new List<JobDocumentOVModel>();

        public override int ItemCount => Documents.Count;

        public JobDocumentAdapter(int scheduleID)
        {
            _scheduleID = scheduleID;
        }

        public async Task LoadDocumentsForScheduleAsync()
        {
            Documents = await DatabaseManager.Database.Jobs.GetDocumentsForScheduleAsync(_scheduleID);

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => NotifyDataSetChanged());
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            DocumentItemHolder.Create(parent, position => ItemClick?.Invoke(this, new JobDocumentClickEventArgs { Document = Documents[position] }));

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var document = Documents[position];
            // A stored ReadOn wins over ReadRequired and shows as day, short month name,
            // four-digit year and 24-hour time. The month name follows the current culture.
            var state = document.ReadOn.HasValue ? $"Read {document.ReadOn.Value:dd MMM yyyy HH:mm}" : document.ReadRequired ? "Must be read" : "";

            (holder as DocumentItemHolder).Set(position, document.Description ?? document.FileName, state);
        }
    }

    public class JobDocumentClickEventArgs : EventArgs
    {
        public JobDocumentOVModel Document { get; set; }
    }

    /// <summary>
    /// One document row: its description and its read state.
    /// </summary>
    public class DocumentItemHolder : RecyclerView.ViewHolder
    {
        private readonly TextView _title;
        private readonly TextView _state;
        /// <summary>
        /// Row position from the latest Set. The click handler reads it at click time because a
        /// recycled holder shows different rows over its life.
        /// </summary>
        private int _position;

        public static DocumentItemHolder Create(ViewGroup parent, Action<int> click) =>
            new DocumentItemHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.document_item, parent, false), click);

        private DocumentItemHolder(View itemView, Action<int> click) : base(itemView)
        {
            _title = itemView.FindViewById<TextView>(Resource.Id.Title);
            // The state text goes into the layout's Description view.
            _state = itemView.FindViewById<TextView>(Resource.Id.Description);
            // Subscribed once per holder. It passes _position rather than a captured value, so it
            // always reports the row currently bound.
            itemView.Click += (s, e) => click(_position);
        }

        /// <summary>
        /// Must run on every bind; otherwise a recycled holder would report the previous row's
        /// position on click.
        /// </summary>
        public void Set(int position, string title, string state)
        {
            _position = position;
            _title.Text = title;
            _state.Text = state;
        }
    }
}
