/*
 * Shows a job's form items in a RecyclerView. LoadAdapterAsync fetches the collection for the form
 * and job. Each position is its own view type, so OnCreateViewHolder builds one holder per item.
 * Before that, it turns off the item's events and sets its enabled option to false. Every holder
 * is kept so that activity results can be forwarded to all of them.
 */
using Android.Content;
using Android.Views;
using Forms.Mobile.Components.FormItems;
using AndroidX.RecyclerView.Widget;
using System.Threading.Tasks;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Core.FormItems;
using System;
using AndroidX.AppCompat.App;
using System.Collections.Generic;

namespace Forms.Mobile.Droid.Core
{
    public class JobAdapter : RecyclerView.Adapter
    {
        private List<FormItemHolder> _holders;

        private FormItemCollection _collection;

        private readonly AppCompatActivity _activity;

        private readonly int _formID;

        private readonly int _jobID;

        public FormItemCollection Collection => _collection;

        public JobAdapter(AppCompatActivity activity, int formID, int jobID)
        {
            _activity = activity;
            _formID = formID;
            _jobID = jobID;

            _holders = new List<FormItemHolder>();
        }

        /// <summary>
        /// Only replaces the collection; it raises no change notification itself.
        /// </summary>
        public async Task LoadAdapterAsync()
        {
            _collection = await FormItemCollection.CreateJob(_formID, _jobID);
        }

        public override int ItemCount => _collection != null ? _collection.Count : 0;

        public override int GetItemViewType(int position) => position;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Added is called here on every bind and again in OnViewAttachedToWindow, so a holder
            // can get it more than once.
            var fHolder = holder as FormItemHolder;
            fHolder.Added();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The item is cast to Input and changed in place before its holder is made, so the
            // collection's own items carry EventsDisabled and the false enabled option.
            var item = _collection[viewType] as Input;

            item.EventsDisabled = true;
            item.SetOption(Input.OptionEnabled, "false");

            var h = FormItemHolderFactory.Create(item.ItemTypeID, parent);
            h.Activity = _activity;

            h.Set(item);

            _holders.Add(h);

            return h;
        }

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            var fHolder = holder as FormItemHolder;
            fHolder.Added();
        }

        public virtual void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            _holders.ForEach(f => f.OnActivityResult(requestCode, resultCode, data));
        }
    }
}
