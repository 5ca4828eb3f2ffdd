/*
 * Shows a date field that opens the platform date picker when its row is tapped. A chosen date is
 * saved to the item as a round-trip string and shown in short form. The picker's Clear button
 * stores an empty value and resets the label through SetStates. InputSet binds the DateItem and
 * must come before any tap, since the click handler reads _input.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using Forms.Data;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Activities;
using Android.Graphics;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class DateHolder : FormItemHolder, DatePickerDialog.IOnDateSetListener
    {
        private DateItem _input;

        public static DateHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_date_input, vg, false);
            return new DateHolder(view);
        }
        public DateHolder(View itemView) : base(itemView)
        {
            _dateText = itemView.FindViewById<TextView>(Resource.Id.textView18);
            _error = itemView.FindViewById<TextView>(Resource.Id.textView23);
            itemView.FindViewById<LinearLayout>(Resource.Id.linearLayout8).Click += (s, e) =>
            {
                // Taps do nothing while the item is disabled or the holder is not editable.
                if ((!_input.IsEnabled || !Editable)) return;
                var date = _input.GetValue<DateTime>();
                // An unset date reads as DateTime.MinValue, so the picker opens on today instead.
                if (date == DateTime.MinValue) date = DateTime.Today;

                // The platform picker counts months from 0, so January is passed as 0.
                var dpd = new DatePickerDialog(Context, this, date.Year, date.Month - 1, date.Day);
                // The neutral button clears the stored value; SetStates then sees an empty value
                // and shows the placeholder.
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
            ItemView.FindViewById(Resource.Id.linearLayout8).SetPadding(0, 0, 0, 0);
            ItemView.FindViewById(Resource.Id.linearLayout8).SetMinimumHeight(0);
            base.Condense();
        }

        public override void InputSet()
        {
            _input = Input as DateItem;
            if (_input == null)
            {
                throw new ArgumentException("input must be of type DateItem.");
            }
            _input.OptionChanged = OptionChanged;
            SetStates();
        }

        private void SetStates()
        {
            var controlColor = _input.GetOption("controlColor");
            if(!string.IsNullOrWhiteSpace(controlColor)) _dateText.SetTextColor(Color.ParseColor(controlColor.StartsWith("#") ? controlColor : $"#{controlColor}"));
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            // An empty value shows the prompt text rather than trying to read a date.
            if (string.IsNullOrWhiteSpace(_input.GetValue()))
            {
                SetTextSuppressed("Select date");
            }
            else
            {
                SetTextSuppressed(_input.GetValue<DateTime>().ToShortDateString());
            }
        }

        private void OptionChanged(string option)
        {
            Logger.Debug($"{_input.GetTitle()} [Date] Option changed {option}");
            if (!option.Equals("value"))
            {
                SetStates();
            }
        }

        /// <summary>
        /// Posted to the main thread's context, so callers off that thread can still update the
        /// label.
        /// </summary>
        private void SetTextSuppressed(string value)
        {
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                _dateText.Text = value;
            }, null);
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            // Converts the picker's zero-based month back, e.g. month 0 becomes January.
            var date = new DateTime(year, month + 1, dayOfMonth);
            // The "o" round-trip format keeps the full date and time in a culture-independent form
            // for storage.
            _input.SetValue(date.ToString("o"));
            SetTextSuppressed(date.ToShortDateString());
        }

        private TextView _dateText;
        private TextView _error;
    }
}
