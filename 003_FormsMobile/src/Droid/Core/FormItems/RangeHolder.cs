/*
 * Shows a seek bar whose integer progress maps onto the item's Min to Max range, with a label that
 * follows the thumb. InputSet converts the stored value into progress and fills the end labels.
 * User moves then write the mapped value through ProgressChanged, and once more when the touch
 * ends. SetThumbNumber recentres the label over the thumb after each change, on layout and when
 * the view is added.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Widget;
using System;
using Forms.Mobile.Components.FormItems.Inputs;
using static Android.Widget.SeekBar;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class RangeHolder : FormItemHolder
    {
        private RangeItem _input;
        public static RangeHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_range_input, vg, false);
            return new RangeHolder(view);
        }
        public RangeHolder(View itemView) : base(itemView)
        {
            _rangeStart = itemView.FindViewById<TextView>(Resource.Id.textView54);
            _rangeEnd = itemView.FindViewById<TextView>(Resource.Id.textView55);
            _progress = itemView.FindViewById<TextView>(Resource.Id.textView56);
            _seekBar = itemView.FindViewById<AppCompatSeekBar>(Resource.Id.seekBar1);

            // Only the user's own moves are written; progress set from code, as in InputSet, only
            // refreshes the label.
            _seekBar.ProgressChanged += (s, e) => ProgressChanged(!e.FromUser);
            // Writes the value once more when the user lets go of the thumb.
            _seekBar.StopTrackingTouch += (s, e) =>
            {
                Logger.Debug("tracking");
                _input.SetValue(CalculateValue().ToString());
            };
            // Thumb bounds are only known after layout, so the label is placed again on each
            // layout change.
            _seekBar.LayoutChange += (s, e) => SetThumbNumber();
        }

        /// <summary>
        /// Scales progress onto the range and truncates: with Min 0, Max 50 and a bar maximum of
        /// 100, progress 37 gives 50 / 100 * 37 = 18.5, stored as 18.
        /// </summary>
        private int CalculateValue() => (int)((decimal)(_input.Max - _input.Min) / _seekBar.Max * _seekBar.Progress) + _input.Min;

        private void ProgressChanged(bool suppressed = false)
        {
            var val = CalculateValue();
            if (!suppressed)
            {
                _input.SetValue(val.ToString());
            }
            _progress.Text = val.ToString();
            SetThumbNumber();
        }

        public void SetThumbNumber()
        {
            // Centres the label over the thumb: the thumb's left edge plus half its width, minus
            // half the label's width.
            _progress.SetX(_seekBar.Thumb.Bounds.Left + (_seekBar.Thumb.Bounds.Width() / 2) - (_progress.Width / 2));
        }

        public override void Added()
        {
            SetThumbNumber();
        }

        public override void Condense()
        {
            ItemView.FindViewById(Resource.Id.itemBase).SetMinimumHeight(0);
            base.Condense();
        }

        public override void InputSet()
        {
            _input = Input as RangeItem;
            if (_input == null) throw new Exception();

            _input.OptionChanged = OptionChanged;
            Logger.Debug($"Max {_seekBar.Max}");

            _rangeStart.Text = _input.Min.ToString();
            _rangeEnd.Text = _input.Max.ToString();
            // Inverse of CalculateValue: value 18 with Min 0, Max 50 and bar maximum 100 gives 100
            // / 50 * 18 = 36, which maps back to 18.
            _seekBar.Progress = (int)(((double)_seekBar.Max / (_input.Max - _input.Min) * (_input.GetValue<int>() - _input.Min)));
            // Refreshes the label and thumb position without writing the value back.
            ProgressChanged(true);
            SetStates();
        }

        private void SetStates()
        {
            // The seek bar takes input only when the item is enabled and the holder editable.
            _seekBar.Enabled = _input.IsEnabled && Editable;
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OptionChanged(string option)
        {
            Logger.Debug($"{_input.GetTitle()} [Range] Option changed {option}");
            if (!option.Equals("value"))
            {
                SetStates();
            }
        }

        private TextView _rangeStart;
        private TextView _rangeEnd;
        private TextView _progress;
        private AppCompatSeekBar _seekBar;
    }
}
