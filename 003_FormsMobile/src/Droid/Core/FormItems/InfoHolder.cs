/*
 * Shows a read-only info item styled from its background colour, text colour and font size, and
 * hides or shows it when its options change. Colours are stored without a leading '#', so one is
 * added before they are parsed.
 */
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Data.Services;
using System;

namespace Forms.Mobile.Droid.Core.FormItems
{
	public class InfoHolder : FormItemHolder
	{
		InfoItem _input;
		View _background;

		public static InfoHolder Create(ViewGroup vg)
		{
			var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItemInfo, vg, false);
			return new InfoHolder(view);
		}

		public InfoHolder(View itemView) : base(itemView)
		{
			_background = itemView.FindViewById(Resource.Id.infoBackground);
		}

		public override void InputSet()
		{
			_input = Input as InfoItem;

			if (_input == null)
				throw new ArgumentNullException($"input must be of type {nameof(InfoItem)}.");

			_input.OptionChanged = OptionChanged;

			if (!string.IsNullOrWhiteSpace(_input.Color))
			{
				// A filled background turns the label white; a TextColor applied below overrides
				// that.
				Label.SetTextColor(Color.White);
				var color = Color.ParseColor($"#{_input.Color}");
				_background.SetBackgroundColor(color);
			}

			if (!string.IsNullOrWhiteSpace(_input.TextColor))
			{
				Label.SetTextColor(Color.ParseColor($"#{_input.TextColor}"));
			}

			// A font size of 0 or less keeps the layout's default size.
			if (_input.FontSize > 0)
			{
				Label.SetTextSize(ComplexUnitType.Sp, _input.FontSize);
			}

			SetStates();
		}

		public override void Condense()
		{
			ItemView.FindViewById(Resource.Id.formItemContainer).SetPadding(0, 0, 0, 0);
			var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			layout.SetMargins(0, 0, 0, 0);

			ItemView.FindViewById(Resource.Id.formItemContainer).LayoutParameters = layout;
			ItemView.FindViewById(Resource.Id.formItemContainer).SetMinimumHeight(0);
			// Condensed items lose the coloured background, so a background colour with no
			// TextColor is moved onto the label text to keep the accent.
			_background.SetBackgroundColor(Color.Transparent);

			if (string.IsNullOrWhiteSpace(_input.TextColor) && !string.IsNullOrWhiteSpace(_input.Color))
			{
				var color = Color.ParseColor($"#{_input.Color}");
				Label.SetTextColor(color);
			}
		}

		private void SetStates()
		{
			ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
		}

		private void OptionChanged(string option)
		{
			Logger.Debug($"{_input.GetTitle()} [Info] Option changed {option}");
			// Value changes are ignored; other option changes only refresh visibility.
			if (!option.Equals("value"))
			{
				SetStates();
			}
		}
	}
}
