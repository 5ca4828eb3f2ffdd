/*
 * Shows a time field that opens a 24-hour TimePickerDialog when the item is tapped. The picked
 * time is stored as "hh:mm" text and also kept in _time to seed the next dialog. The dialog's
 * Clear button stores an empty value, and SetStates restores the "Select time" prompt. InputSet
 * binds the TimeItem and must run before any tap.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Util.Functions;
using Forms.Mobile.Components.FormItems;
using Forms.Mobile.Components.FormItems.Inputs;
using System;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class TimeHolder : FormItemHolder, TimePickerDialog.IOnTimeSetListener
    {
        public static TimeHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_time_input, vg, false);
            return new TimeHolder(view);
        }

        public TimeHolder(View itemView) : base(itemView)
        {
            _timeText = itemView.FindViewById<TextView>(Resource.Id.time);
            // The whole item view takes the tap, not only the text.
            itemView.Click += (s, e) =>
            {
                // Taps do nothing when the item is disabled or the holder is not editable.
                if (!_input.IsEnabled || !Editable) return;
                // The final true selects the 24-hour view; the dialog opens on the last known
                // time.
                var dpd = new TimePickerDialog(this.Context, this, _time.Hours, _time.Minutes, true);
                dpd.SetButton((int)DialogButtonType.Neutral, "Clear", (c, f) =>
                {
                    _input.SetValue("");
                    SetStates();
                });
                dpd.Show();
            };
        }

        public override void Condense()
        {
            ItemView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            ItemView.FindViewById(Resource.Id.linearLayout24).SetPadding(0, 0, 0, 0);
            ItemView.FindViewById(Resource.Id.linearLayout24).SetMinimumHeight(0);
            base.Condense();
        }

        public override void InputSet()
        {
            _input = Input as TimeItem;
            if (_input == null) throw new ArgumentException("input must be of type TextInput.");

            _input.OptionChanged = OptionChanged;
            SetStates();
        }

        private void OptionChanged(string option)
        {
            Data.Services.Logger.Debug($"{_input.GetTitle()} [Time] Option changed {option}");
            if (!option.Equals("value"))
            {
                SetStates();
            }
        }

        private void SetStates()
        {
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            _timeText.Text = _input.GetValue();
            // An empty value shows the prompt in place of a time.
            if (string.IsNullOrWhiteSpace(_timeText.Text)) _timeText.Text = "Select time";
            // Keeps the stored time for the next picker dialog.
            _time = _input.GetValue<TimeSpan>();
            var controlColor = _input.GetOption("controlColor");
            if (!string.IsNullOrWhiteSpace(controlColor)) _timeText.SetTextColor(Android.Graphics.Color.ParseColor(controlColor.StartsWith("#") ? controlColor : $"#{controlColor}"));
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            _time = new TimeSpan(hourOfDay, minute, 0);
            // The colon must be escaped in a TimeSpan format; 9 h 5 min gives "09:05".
            _timeText.Text = _time.ToString("hh\\:mm");
            // The item stores the same text that is shown.
            _input.SetValue(_timeText.Text);
        }

        private TextView _timeText;
        private TimeItem _input;
        private TimeSpan _time;
    }
}
