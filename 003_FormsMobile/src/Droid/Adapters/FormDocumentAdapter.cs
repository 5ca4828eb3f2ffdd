/*
 * Lists a form's documents and tracks in memory which ones the user opens while this adapter
 * lives. LoadDocumentsAsync replaces the list from the stored form and posts a refresh to the main
 * thread. Rows come from DocumentItemHolder, whose click gives back a row position. That position
 * is marked read, all rows are redrawn, and then ItemClick is raised. DocumentsRequired and
 * DocumentsRead let the caller check whether any required documents exist and whether all of them
 * have been opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Forms.Common.Forms;
using Forms.Data.Entities;

namespace Forms.Mobile.Droid.Adapters
{
    /// <summary>
    /// The documents of a form. Form documents have no stored read state, so the documents opened
    /// while the form is open count as read.
    /// </summary>
    public class FormDocumentAdapter : RecyclerView.Adapter
    {
        private readonly int _formID;
        /// <summary>
        /// IDs of the documents clicked through this adapter. LoadDocumentsAsync does not clear it,
        /// so a reload keeps the marks, but a new adapter starts empty.
        /// </summary>
        private readonly HashSet<Guid> _read = new HashSet<Guid>();
        private List<DocumentModel> _documents = new List<DocumentModel>();

        public event EventHandler<FormDocumentClickEventArgs> ItemClick;

        public bool DocumentsRequired => _documents.Any(a => a.Required);

        /// <summary>
        /// All over an empty set is true, so a form with no required documents counts as read.
        /// </summary>
        public bool DocumentsRead => _documents.Where(w => w.Required).All(a => _read.Contains(a.DocumentID));

        public override int ItemCount => _documents.Count;

        public FormDocumentAdapter(int formID)
        {
            _formID = formID;
        }

        public async Task LoadDocumentsAsync()
        {
            var form = await FormEntity.GetAsync(_formID);
            // A missing form or a null document list gives an empty list, so ItemCount and both
            // properties still work.
            _documents = form?.Documents ?? new List<DocumentModel>();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => NotifyDataSetChanged());
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            DocumentItemHolder.Create(parent, position =>
            {
                // Marked before the event, because the handler checks the read state at its end.
                _read.Add(_documents[position].DocumentID);
                // Redraws every row so that the clicked one now shows "Read".
                NotifyDataSetChanged();
                ItemClick?.Invoke(this, new FormDocumentClickEventArgs { Document = _documents[position] });
            });

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var document = _documents[position];
            // Read wins over required: a required document that was opened shows "Read", and an
            // optional unopened one shows nothing.
            var state = _read.Contains(document.DocumentID) ? "Read" : document.Required ? "Must be read" : "";

            (holder as DocumentItemHolder).Set(position, document.Description ?? document.FileName, state);
        }
    }

    public class FormDocumentClickEventArgs : EventArgs
    {
        public DocumentModel Document { get; set; }
    }
}
