/*
 * Shows a link item as a clickable label that opens the item's Url in the browser through
 * Xamarin.Essentials. The label can take an optional text color, and its visibility follows option
 * changes. Condense removes padding, margins, minimum height and background and cuts the heading
 * to one ellipsized line.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Forms.Data.Services;
using Forms.Mobile.Components.FormItems.Inputs;
using Xamarin.Essentials;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class LinkHolder : FormItemHolder
    {
        private LinkItem _input;
        private View _background;

        public static LinkHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItem_Link, vg, false);
            return new LinkHolder(view);
        }

        public LinkHolder(View itemView) : base(itemView)
        {
            _background = itemView.FindViewById(Resource.Id.holder_background);

            Label.Clickable = true;
            // The URL is read at tap time, so it follows the item bound most recently by InputSet.
            Label.Click += async (s, e) => {
                await Browser.OpenAsync(_input.Url);// Note: Requires Xamarin Essentials.
            };
        }

        public override void InputSet()
        {
            _input = Input as LinkItem;
            if (_input == null)
            {
                throw new ArgumentNullException("input must be of type InfoItem.");
            }

            _input.OptionChanged = OptionChanged;

            //styles
            if (!string.IsNullOrWhiteSpace(_input.Color)) {
                // A "#" is always prepended, so the Color value must be given without it, for
                // example "1E88E5". Both the label and the holder label take the color.
                var color = Color.ParseColor("#" + _input.Color);
                Label.SetTextColor(color);
                ItemView.FindViewById<TextView>(Resource.Id.layout_holder_label).SetTextColor(color);
            }

            SetStates();
        }

        public override void Condense()
        {
            ItemView.FindViewById(Resource.Id.layout_holder_wrapper).SetPadding(0, 0, 0, 0);
            // The wrapper fills its parent in both directions with zero margins, replacing its
            // earlier layout parameters.
            var p = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            p.SetMargins(0, 0, 0, 0);
            ItemView.FindViewById(Resource.Id.layout_holder_wrapper).LayoutParameters = p;
            ItemView.FindViewById(Resource.Id.layout_holder_wrapper).SetMinimumHeight(0);

            var lbl = ItemView.FindViewById<TextView>(Resource.Id.heading);
            lbl.SetMaxLines(1);
            lbl.Ellipsize = TextUtils.TruncateAt.End;
            _background.SetBackgroundColor(Color.Transparent);
        }

        #region Private
        private void SetStates()
        {
            // Only visibility is reapplied on option changes; the color is set once in InputSet.
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OptionChanged(string option)
        {
            Logger.Debug(_input.GetTitle() + " [Info] Option changed " + option);

            if (!option.Equals("value"))
            {
                SetStates();
            }
        }
        #endregion
    }
}
