/*
 * Binds a numeric form item to an EditText. Typed text is saved to the item only after the user
 * stops typing for a short delay. State and option changes set the keyboard type, colours, enabled
 * state and visibility, then write the stored value back into the field. While the code writes
 * that value, _suppressChanges keeps the text handler from saving it again.
 */
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Data.Services;
using System;
using Android.OS;
using Android.App;
using System.Threading;
using System.Threading.Tasks;

namespace Forms.Mobile.Droid.Core.FormItems
{
	public class NumberHolder : FormItemHolder
	{
		NumberItem _input;
		EditText _editText;
		/// <summary>
		/// True only while code writes the field, so the TextChanged handler does not treat that
		/// write as user input.
		/// </summary>
		bool _suppressChanges;
		Timer _timer;

		public static NumberHolder Create(ViewGroup vg)
		{
			var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItemNumber, vg, false);
			return new NumberHolder(view);
		}

		/// <summary>
		/// Debounce delay in milliseconds.
		/// </summary>
		int _textChangedDelay = 500;
		CancellationTokenSource cancellation = new CancellationTokenSource();

		public NumberHolder(View itemView) : base(itemView)
		{
			_editText = itemView.FindViewById<EditText>(Resource.Id.numberItemEntry);
			_editText.TextChanged += async delegate
			{
				if (!_suppressChanges)
				{
					// Swapping in a fresh token source and cancelling the old one means only the
					// last keystroke within 500 ms saves. Example: "1", "2" and "3" typed 200 ms
					// apart save only "123", 500 ms after the "3".
					var localCancellation = Interlocked.Exchange(ref cancellation, new CancellationTokenSource());
					localCancellation.Cancel();

					await Task.Delay(_textChangedDelay, cancellation.Token)
						.ContinueWith(t =>
						{
							// A wait cancelled by a later keystroke saves nothing.
							if (t.IsCanceled) return;
							// The save is posted to the application's main synchronization
							// context, where the EditText is read.
							Application.SynchronizationContext.Post(o =>
							{
								_input?.SetValue(_editText.Text);
							}, null);
						});
				}
			};
		}

		void SetNumberSuppressed(string value)
		{
			// TextChanged fires while Text is set, so raising the flag around the write on the
			// main context makes the handler skip it.
			Application.SynchronizationContext.Post(o =>
			{
				_suppressChanges = true;
				_editText.Text = value;
				_suppressChanges = false;
			}, null);
		}

		public override void InputSet()
		{
			_input = Input as NumberItem;

			if (_input == null)
				throw new ArgumentException();

			_input.OptionChanged = OptionChanged;

			SetState();
		}

		public override void Condense()
		{
			LinearLayout itemCard = ItemView.FindViewById<LinearLayout>(Resource.Id.formItemCard);
			ViewGroup.MarginLayoutParams marginLayout = itemCard.LayoutParameters as ViewGroup.MarginLayoutParams;
			marginLayout.SetMargins(0, 0, 0, 0);

			base.Condense();
		}

		private void SetState()
		{
			var inputType = InputTypes.ClassNumber;

			if (_input.IsDecimal)
			{
				inputType |= InputTypes.NumberFlagDecimal;
			}
			if (_input.IsNegative)
			{
				inputType |= InputTypes.NumberFlagSigned;
			}

			// Colours are accepted with or without a leading '#'.
			var controlBack = _input.GetOption("backgroundColor");
			if (!string.IsNullOrWhiteSpace(controlBack))
			{
				_editText.SetBackgroundColor(Color.ParseColor(controlBack.StartsWith("#") ? controlBack : $"#{controlBack}"));
			}

			var control = _input.GetOption("controlColor");
			if (!string.IsNullOrWhiteSpace(control))
			{
				_editText.SetTextColor(Color.ParseColor(control.StartsWith("#") ? control : $"#{control}"));
			}

			_editText.InputType = inputType;
			// The field is editable only if both the item and this holder allow editing.
			_editText.Enabled = _input.IsEnabled && Editable;

			ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;

			// Every state refresh also resets the field to the stored value.
			SetNumberSuppressed(_input.GetValue());
		}

		private void OptionChanged(string option)
		{
			Logger.Debug($"{_input.GetTitle()} [Number] Option changed {option}");
			if (!option.Equals("value"))
			{
				SetState();
			}
		}
	}
}
