/*
 * Renders a radio item as a row of equal-width buttons that act as single or multiple choice. The
 * selection is stored as option labels joined by '|' in option order. InputSet rebuilds the
 * buttons from the item's options and the stored value. Each click handler reads the stored value,
 * toggles the clicked label, restyles the affected buttons and saves the new value. A selected
 * button is filled with its option colour, or the primary colour, and has white text. An
 * unselected button has a border and text in its option colour, or dark grey.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Extensions;
using Forms.Data.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Core.Content;

namespace Forms.Mobile.Droid.Core.FormItems
{
	public class RadioHolder : FormItemHolder
	{
		RadioItem _item;
		LinearLayout _options;
		List<Button> _buttons;
		/// <summary>
		/// 5 dp, so neighbouring buttons end up 10 dp apart.
		/// </summary>
		int _margin;

		public static RadioHolder Create(ViewGroup vg)
		{
			var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItemRadio, vg, false);
			return new RadioHolder(view);
		}

		public RadioHolder(View itemView) : base(itemView)
		{
			_options = itemView.FindViewById<LinearLayout>(Resource.Id.radioItemContainer);
			_buttons = new List<Button>();
		}

		public override void Condense()
		{
			LinearLayout itemCard = ItemView.FindViewById<LinearLayout>(Resource.Id.formItemCard);
			ViewGroup.MarginLayoutParams marginLayout = itemCard.LayoutParameters as ViewGroup.MarginLayoutParams;
			marginLayout.SetMargins(0, 0, 0, 0);
			ItemView.FindViewById(Resource.Id.formItemCard).SetPadding(0, 0, 0, 0);

			int count = 0;
			foreach (var btn in _buttons)
			{
				var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, Context.Dip(40), 1.0f);
				// The first button has no left margin and the last has no right margin, so the row
				// sits flush with the card.
				layoutParams.SetMargins(count == 0 ? 0 : _margin, 0, count == _item.RadioOptions.Count - 1 ? 0 : _margin, 0);

				btn.LayoutParameters = layoutParams;
				count++;
			}

			base.Condense();
		}

		public override void InputSet()
		{
			_item = Input as RadioItem;

			if (_item == null)
				throw new ArgumentException("input must be of type RadioItem", nameof(Input));

			_item.OptionChanged = OptionChanged;

			_options.RemoveAllViews();
			_buttons.Clear();

			_margin = Context.Dip(5);

			// Without RemoveEmptyEntries an empty value gives one empty entry, which selects
			// nothing unless an option's label is empty.
			var selected = _item.GetValue().Split("|").ToList();

			foreach (var item in _item.RadioOptions)
			{
				var btn = new Button(Context);

				// Zero width with weight 1 gives each button an equal share of the row.
				var layoutParams = new LinearLayout.LayoutParams(0, Context.Dip(40), 1.0f);
				layoutParams.SetMargins(_buttons.Count == 0 ? 0 : _margin, 0, _buttons.Count == _item.RadioOptions.Count - 1 ? 0 : _margin, 0);

				btn.LayoutParameters = layoutParams;
				btn.StateListAnimator = null;
				btn.Text = item.Label;
				// The option colour is kept on the button so the click handler can restore the
				// unselected text colour.
				btn.Tag = item.Color;

				if (selected.Contains(item.Label))
				{
					if (!string.IsNullOrWhiteSpace(item.Color))
					{
						btn.SetBackgroundColor(Color.ParseColor(item.Color));
					}
					else
					{
						btn.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.colorPrimary)));
					}
					btn.SetTextColor(Color.White);
				}
				else
				{
					btn.SetBackgroundDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.button_border));

					if (!string.IsNullOrWhiteSpace(item.Color))
					{
						btn.SetTextColor(Color.ParseColor(item.Color));
					}
					else
					{
						btn.SetTextColor(Color.DarkGray);
					}
				}

				btn.Click += (sender, e) =>
				{
					// Buttons react only when the item is enabled and the holder is editable;
					// SetStates checks only IsEnabled.
					if (!Input.IsEnabled || !Editable)
						return;

					var selBtn = (sender as Button);
					var value = _item.GetValue().Split("|", StringSplitOptions.RemoveEmptyEntries).ToList();

					// Clicking a selected label deselects it, even in single-select mode, which
					// can leave nothing selected.
					if (value.Contains(selBtn.Text))
					{
						value.Remove(selBtn.Text);
						selBtn.SetBackgroundDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.button_border));
						var selColor = (string)selBtn.Tag;
						selBtn.SetTextColor(string.IsNullOrWhiteSpace(selColor) ? Color.DarkGray : Color.ParseColor(selColor));
					}
					else
					{
						// In single-select mode every button is reset and the list cleared before
						// the new label is added.
						if (!_item.MultiSelect)
						{
							foreach (var rb in _buttons)
							{
								rb.SetBackgroundDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.button_border));
								var rbColor = (string)rb.Tag;
								rb.SetTextColor(string.IsNullOrWhiteSpace(rbColor) ? Color.DarkGray : Color.ParseColor(rbColor));
							}
							value.Clear();
						}

						if (!string.IsNullOrWhiteSpace(item.Color))
						{
							btn.SetBackgroundColor(Color.ParseColor(item.Color));
						}
						else
						{
							btn.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.colorPrimary)));
						}

						btn.SetTextColor(Color.White);
						value.Add(selBtn.Text);
					}

					var options = _item.RadioOptions.Select(i => i.Label).ToList();
					// Labels are ordered by option position before joining. Example: with options
					// A, B and C, clicking C and then A in multi-select saves "A|C"; no selection
					// saves "".
					_item.SetValue(value.Count == 0 ? "" :
						value.Count > 1 ? value.OrderBy(o => options.IndexOf(o)).Aggregate((a, b) => a + "|" + b) : value[0]);
				};

				_buttons.Add(btn);
				_options.AddView(btn);
			}
			SetStates();
		}

		private void OptionChanged(string option)
		{
			Logger.Debug($"{_item.GetTitle()} [Radio] Option changed {option}");
			if (!option.Equals("value"))
			{
				SetStates();
			}
		}

		private void SetStates()
		{
			foreach (var item in _buttons)
			{
				// Only enablement and visibility are refreshed here; selection styling is set in
				// InputSet and the click handler.
				item.Enabled = _item.IsEnabled;
			}
			ItemView.Visibility = _item.IsVisible ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
