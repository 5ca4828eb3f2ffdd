/*
 * Lays several form items out side by side in one horizontal row. InputSet creates a child holder
 * for each item through the factory and gives it this holder's context, activity and editable
 * flag. It then sizes the child by the weights option and adds it to the row. Empty weighted views
 * pad the row up to the column count. Clear, Added, Removed and activity results are passed on to
 * every child.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Extensions;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class GridHolder : FormItemHolder
    {
        private GridItem _input;
        private List<FormItemHolder> _items;

        public static GridHolder Create(ViewGroup vg) {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItem_Grid, vg, false);
			return new GridHolder(view);
		}

        public GridHolder(View itemView) : base(itemView)
        {
            _items = new List<FormItemHolder>();
        }

        public override void Clear() {
            _items.ForEach(i => i.Clear());
        }

        public override void InputSet()
        {
            _input = Input as GridItem;

            var wrapper = ItemView as LinearLayout;
            // The weights option is a comma-separated list. Each entry that is not an integer
            // becomes 0, and a missing option gives a single 0 entry.
            var weights = (_input.GetOption("weights") ?? "").Split(",").Select(s => {
                int val;
                return int.TryParse(s, out val) ? val : 0;
            }).ToList();

            // add models
            var i = 0;
            foreach (var item in _input.Items) {
                var holder = FormItemHolderFactory.Create(item.ItemTypeID, ItemView as ViewGroup);
                holder.Context = Context;
                holder.Editable = Editable;
                holder.Activity = Activity;
                // The padding set below gives the first item's left side and the last item's right
                // side 0, and every other side 5 pixels.
                var lp = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent);
                // Entries of 0 or below, and items past the end of the list, get weight 1. With
                // "2,x" and three items the weights are 2, 1, 1.
                if(weights.Count > 0 && weights.Count > i) {
                    lp.Weight = weights[i] > 0 ? weights[i] : 1;
                } else {
                    lp.Weight = 1;
                }
                
                (holder.ItemView as ViewGroup).SetPadding(_items.Count == 0 ? Context.Dip(0) : 5, 5, _items.Count == _input.Items.Count -1 ? Context.Dip(0) : 5, 5);
				holder.ItemView.LayoutParameters = lp;
                wrapper.AddView(holder.ItemView);

                holder.Set(item);



				_items.Add(holder);
                i++;
            }

            // fill grid
            var cols = _input.Columns - _input.Items.Count;
            // With 3 columns and 2 items, one filler view is added. More items than columns give a
            // negative count and no filler.
            for (var j = 0; j < cols; j++) {
                var empty = new View(Context);
				// Width 0, as for the fields, so the weight alone shares the row.
				var lp = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent);
				lp.Weight = 1;
				empty.LayoutParameters = lp;
				wrapper.AddView(empty);
            }
        }

        public override void Added()
        {
            base.Added();
            _items.ForEach(i => i.Added());
        }

        public override void Removed()
        {
            _items.ForEach(i => i.Removed());
            base.Removed();
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent data) {
            _items.ForEach(f => f.OnActivityResult(requestCode, resultCode, data));
        }
    }
}
