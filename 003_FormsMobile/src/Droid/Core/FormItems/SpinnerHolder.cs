/*
 * Shows a dropdown value that is picked in LookupActivity rather than in an inline spinner.
 * InputSet builds the option list from the item's own labels. When a collection ID option is set,
 * it appends the names of that collection's items. It then shows the current value or a
 * placeholder. A tap sends the options and current selection to the lookup activity with the
 * input's ID as request code, and OnActivityResult stores the returned option.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Forms.Common.Collections;
using Forms.Data;
using Forms.Mobile.Droid.Extensions;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class SpinnerHolder : FormItemHolder
    {
        private DropdownItem _input;
        /// <summary>
        /// Placeholder text shown whenever no value is selected.
        /// </summary>
        private string _defaultSelection = "select";

        public static SpinnerHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_spinner_input, vg, false);
            return new SpinnerHolder(view);
        }
        public SpinnerHolder(View itemView) : base(itemView)
        {
            _selection = itemView.FindViewById<TextView>(Resource.Id.lookupSelection);
            // Not guarded by Editable here; SetStates disables the view instead.
            _selection.Click += (s, e) =>
            {
                _selecting = true;
                Intent intent = new Intent(Context, typeof(LookupActivity));
                intent.PutExtra("options", _options.ToArray());
                intent.PutExtra("selected", _input.GetValue());
                // The input's ID is the request code, matched again in OnActivityResult.
                Activity.StartActivityForResult(intent, _input.ID);
            };
        }

        public override void Condense()
        {
            ItemView.FindViewById(Resource.Id.linearLayout4).SetPadding(0, 0, 0, 0);
            // Fixes the selection row at 40 dp when condensed.
            var selectionLayout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, Context.Dip(40));
            ItemView.FindViewById(Resource.Id.lookupSelection).LayoutParameters = selectionLayout;
            ItemView.FindViewById(Resource.Id.lookupSelection).SetPadding(0, Context.Dip(5), 0, 0);
            base.Condense();
        }

        private async Task<CollectionModel> GetCollectionAsync()
        {
            // A missing or zero collection option means no collection, so null is returned.
            var collectionId = _input.GetOption<int>("collection");
            if (collectionId == 0)
            {
                return null;
            }
            return await DatabaseManager.Database.Collections.GetCollection(collectionId);
        }

        public override void OnActivityResult(int requestCode, [global::Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            // _selecting marks this holder as the one that launched the lookup, so results meant
            // for other items are ignored.
            if (_selecting && requestCode == _input.ID && resultCode == Result.Ok)
            {
                _selecting = false;
                var selected = data.GetStringExtra("option");
                _input.SetValue(selected);
                // An empty choice stores the empty string and falls back to the placeholder.
                _selection.Text = string.IsNullOrWhiteSpace(selected) ? _defaultSelection : selected;
            }
        }

        public override void InputSet()
        {
            _input = Input as DropdownItem;
            if (_input == null)
            {
                throw new ArgumentException("input must be of type DropdownItem.");
            }
            _input.OptionChanged = OptionChanged;
            // Item labels come first; collection item names are appended after them.
            _options = _input.Options.Select(s => s.Label).ToList();
            if (_input.HasOption("collection") && _input.GetOption<int>("collection") > 0)
            {
                // Blocks the calling thread until the database lookup finishes, since InputSet is
                // synchronous.
                var collection = Task.Run<CollectionModel>(GetCollectionAsync).Result;
                if (collection != null)
                {
                    foreach (var item in collection.Items)
                    {
                        _options.Add(item.Name);
                    }
                }
            }
            var value = _input.GetValue();
            _selection.Text = string.IsNullOrWhiteSpace(value) ? _defaultSelection : value;
            SetStates();
        }

        private void SetStates()
        {
            _selection.Enabled = _input.IsEnabled && Editable;
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }


        private void OptionChanged(string option)
        {
            Data.Services.Logger.Debug($"{_input.GetTitle()} [Spinner] Option changed {option}");
            if (!option.Equals("value"))
            {
                SetStates();
            }
        }

        private List<string> _options;

        private TextView _selection;

        private bool _selecting;
    }
}
