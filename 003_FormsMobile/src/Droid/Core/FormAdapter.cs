/*
 * Shows a form's items in a RecyclerView, one holder per item. LoadAdapterAsync fetches the item
 * collection, either the live form or a form with an optional submission, decides whether it can
 * be edited, and refreshes the list. Each position gets its own view type, so OnCreateViewHolder
 * builds and fills a holder for exactly that item and keeps it. Activity results, Clear and
 * Removed are then passed to every kept holder.
 */
using Android.Content;
using AndroidX.AppCompat.App;
using Android.Views;
using Forms.Mobile.Components.FormItems;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using Forms.Mobile.Components.FormItems.Inputs;
using System.Threading.Tasks;
using Forms.Mobile.Droid.Core.FormItems;

namespace Forms.Mobile.Droid.Core
{
    public class FormLoadProgress : EventArgs
    {
        public int Progress { get; set; }
    }

    public class FormAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Grows only in OnCreateViewHolder and is emptied at the start of each load, so holders
        /// from an earlier collection stop getting calls.
        /// </summary>
        private List<FormItemHolder> _holders;

        private FormItemCollection _collection;

        private bool _editable;

        private readonly int _formID;

        private readonly Guid? _formSubmissionID;

        private readonly AppCompatActivity _activity;

        private readonly bool _live;

        public FormItemCollection Collection => _collection;



        public event EventHandler<FormLoadProgress> LoadProgress; 

        public FormAdapter(int formID, Guid? formSubmissionID, AppCompatActivity activity, bool live = false)
        {
            _formID = formID;
            _formSubmissionID = formSubmissionID;
            _activity = activity;
            _live = live;

            _holders = new List<FormItemHolder>();
        }

        public async Task LoadAdapterAsync(bool editable)
        {
            _editable = editable;

            _holders.Clear();

            if (_live)
            {
                _collection = await FormItemCollection.LiveForm(_formID);
            }
            else
            {
                _collection = await FormItemCollection.CreateForm(_formID, _formSubmissionID);
            }
            
            if (_editable)
            {
                // A request to edit is narrowed by the submission state. Editing stays on when
                // there is no submission, or when the submission is neither complete nor synced.
                // For example, Complete false with a SyncDate set gives read-only.
                _editable = _collection.Submission == null || (!_collection.Submission.Complete && _collection.Submission.SyncDate == null);
            }

            NotifyDataSetChanged();
        }

        public override int ItemCount => _collection != null ? _collection.Count : 0;

        /// <summary>
        /// Holders are pooled per view type, so using the position as the type keeps a holder from
        /// being reused for another item. OnCreateViewHolder relies on this when it reads the item
        /// at index viewType.
        /// </summary>
        public override int GetItemViewType(int position) => position;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var item = _collection[viewType];

            var h = FormItemHolderFactory.Create(item.ItemTypeID, parent);
            h.Activity = _activity;
            h.Editable = _editable;

            // Items that are not Input are passed as null.
            h.Set(item as Input);

            _holders.Add(h);

            return h;
        }

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            base.OnViewAttachedToWindow(holder);

            // Runs each time a holder's view is attached, so one holder can get Added many times
            // while scrolling.
            var fHolder = holder as FormItemHolder;
            fHolder.Added();
        }

        public virtual void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            _holders.ForEach(f => f.OnActivityResult(requestCode, resultCode, data));
        }

        public void Clear()
        {
            _holders.ForEach(h => h.Clear());
        }

        /// <summary>
        /// Tells every created holder that it is removed, once the screen is destroyed.
        /// </summary>
        public void Removed()
        {
            _holders.ForEach(h => h.Removed());
        }
    }
}
