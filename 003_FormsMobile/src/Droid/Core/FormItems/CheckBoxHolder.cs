/*
 * Binds a check box form item to an Android check box and stores its state as the text "True" or
 * "False". The title, colors, enabled state and check mark are redrawn from the item whenever an
 * option other than value changes.
 */
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class CheckBoxHolder : FormItemHolder
    {
        private CheckBox _checkBox;
        private CheckBoxItem _item;
        private bool _suppressChange;

        public static CheckBoxHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItem_CheckBox, vg, false);

            return new CheckBoxHolder(view);
        }

        public CheckBoxHolder(View itemView) : base(itemView)
        {
            _checkBox = itemView.FindViewById<CheckBox>(Resource.Id.check_box);
            _checkBox.CheckedChange += (s, e) => {
                // The flag is passed along with the value, so the item can tell a check set by
                // SetCheckBoxSuppressed from a user tap.
                _item?.SetValue(e.IsChecked.ToString(), _suppressChange);
            };
        }


        private void SetCheckBoxSuppressed(string value)
        {
            _suppressChange = true;
            // A blank value unchecks the box. Otherwise bool.Parse accepts "True" or "false" in
            // any letter case and throws on any other text.
            _checkBox.Checked = !string.IsNullOrWhiteSpace(value) && bool.Parse(value);
            _suppressChange = false;
        }

        public override void InputSet()
        {
            _item = Input as CheckBoxItem;
            if (_item == null)
                throw new System.ArgumentException("input must be of type CheckBoxItem", "Input");

            Input.OptionChanged = OptionChanged;
            _checkBox.Text = _item.GetTitle();
            _checkBox.SetTextSize(Android.Util.ComplexUnitType.Sp, 18f);
            SetStates();
        }

        public override void Condense()
        {
            // The condensed form drops the title text, padding and margins and centers the box in
            // its parent, which must be a LinearLayout.
            var checkBox =ItemView.FindViewById<CheckBox>(Resource.Id.check_box);
            checkBox.SetPadding(0, 0, 0, 0);
            checkBox.Text = "";
			(checkBox.Parent as LinearLayout).SetGravity(GravityFlags.Center);

			ViewGroup.MarginLayoutParams p = (ItemView.FindViewById(Resource.Id.check_box).LayoutParameters as ViewGroup.MarginLayoutParams);
			p.SetMargins(0, 0, 0, 0);

			base.Condense();
        }
        private void SetStates()
        {
            // Enabled only when the item is enabled and the holder is editable.
            _checkBox.Enabled = _item.IsEnabled && Editable;
            ItemView.Visibility = _item.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            var backgroundColor = _item.GetOption("backgroundColor");
            // Color options may omit the leading "#": "FF0000" becomes "#FF0000" before parsing.
            if (!string.IsNullOrWhiteSpace(backgroundColor))
                _checkBox.SetBackgroundColor(Android.Graphics.Color.ParseColor(backgroundColor.StartsWith("#") ? backgroundColor : "#" + backgroundColor));

            var controlColor = _item.GetOption("controlColor");
            if (!string.IsNullOrWhiteSpace(controlColor))
                _checkBox.SetTextColor(Android.Graphics.Color.ParseColor(controlColor.StartsWith("#") ? controlColor : "#" + controlColor));

			SetCheckBoxSuppressed(_item.GetValue());
        }


        private void OptionChanged(string option)
        {
            Logger.Debug(_item.GetTitle() + " [Checkbox] Option changed " + option);

            if (!option.Equals("value"))
            {
                SetStates();
            }
        }
    }
}
