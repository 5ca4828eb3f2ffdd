/*
 * Shows the steps of a form's workflow, optionally for one workflow submission, keeping only
 * displayed steps and sorting them by Order. LoadAsync replaces the list and posts a refresh to
 * the main thread. WorkflowItemHolder stores the position it was bound to, so a row tap raises
 * ItemSelected with the step at that position. Each row shows the step description, with an
 * asterisk when required, and the step's submission count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;

namespace Forms.Mobile.Droid.Adapters
{
    /// <summary>
    /// The steps of a workflow in order, each with its submission count within the run.
    /// </summary>
    public class WorkflowAdapter : RecyclerView.Adapter
    {
        private List<WorkflowItemOverviewModel> _items = new List<WorkflowItemOverviewModel>();

        public event EventHandler<WorkflowSelectedEventArgs> ItemSelected;

        public override int ItemCount => _items.Count;

        public async Task LoadAsync(int formID, Guid? workflowSubmissionID)
        {
            var items = await FormEntity.GetWorkflowAsync(formID, workflowSubmissionID);
            // Hidden steps are dropped before sorting, so positions count only shown steps.
            // OrderBy is stable, so steps with equal Order keep their loaded order; for example,
            // Orders 3, 1, 3 show as 1, 3, 3.
            _items = items.Where(w => w.Display).OrderBy(o => o.Order).ToList();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => NotifyDataSetChanged());
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.workflow_item, parent, false);
            // The step is looked up in _items at tap time, so a reload before the tap selects from
            // the new list.
            return new WorkflowItemHolder(view, position => ItemSelected?.Invoke(this, new WorkflowSelectedEventArgs { Item = _items[position] }));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = _items[position];
            var viewHolder = holder as WorkflowItemHolder;

            // Set on every bind because the holder is reused for other rows, and the click handler
            // reads it at click time.
            viewHolder.Position = position;
            // A required step described as "Inspection" shows as "Inspection *".
            viewHolder.Title.Text = item.Required ? $"{item.Description} *" : item.Description;
            // Shown as a bare number, for example "0" for a step not yet submitted in this run.
            viewHolder.Count.Text = $"{item.SubmissionCount}";
        }
    }

    public class WorkflowItemHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; }
        public TextView Count { get; }
        /// <summary>
        /// Left to the adapter to keep current; the holder never sets it itself.
        /// </summary>
        public int Position { get; set; }

        public WorkflowItemHolder(View itemView, Action<int> selected) : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            Count = itemView.FindViewById<TextView>(Resource.Id.Count);
            // Subscribed once per holder. It reads Position when clicked, not when created.
            itemView.Click += (s, e) => selected(Position);
        }
    }
}
