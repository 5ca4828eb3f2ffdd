/*
 * Binds a text input to an EditText and writes typed text back to the item only after typing
 * pauses for 300 ms. SetStates applies enabled state, visibility, colours, a length limit and a
 * single or multi-line layout from the item's options. It then shows the stored value through
 * SetTextSuppressed, whose flag keeps that write from looping back into the item. OptionChanged
 * reruns SetStates for any option other than value.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Forms.Mobile.Droid.Extensions;
using Forms.Data;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class TextBoxHolder : FormItemHolder
    {
        private TextItem _input;


        public static TextBoxHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_input_text, vg, false);
            return new TextBoxHolder(view);
        }
        public TextBoxHolder(View itemView) : base(itemView)
        {
            _textbox = itemView.FindViewById<EditText>(Resource.Id.textView21);
            _textbox.AfterTextChanged += async (s, e) =>
            {
                if (!_suppressChange)
                {
                    // Each edit swaps in a fresh source and cancels the previous one, so only the
                    // newest wait can finish.
                    var localCancellation = Interlocked.Exchange(ref cancellation, new CancellationTokenSource());
                    localCancellation.Cancel();

                    // ContinueWith runs even when the delay was cancelled, so a cancelled wait
                    // returns at once; only the last wait posts a write, which reads the current
                    // text.
                    await Task.Delay(_textChangedDelay, cancellation.Token)
                              .ContinueWith((t) => //give it a delay to see if anything else comes in before firing
                              {
                                  if (t.IsCanceled) return;
                                  Android.App.Application.SynchronizationContext.Post(_ =>
                                  {
                                      // Reads the text at write time, so the stored value is the
                                      // latest typed.
                                      _input?.SetValue(_textbox.Text);
                                  }, null);
                              });
                }
            };
        }

        public override void Condense()
        {
            var margins = ItemView.FindViewById<LinearLayout>(Resource.Id.linearLayout60).LayoutParameters as ViewGroup.MarginLayoutParams;
            margins.SetMargins(0, 0, 0, 0);
            base.Condense();
        }
        public override void InputSet()
        {
            _input = Input as TextItem;
            if (_input == null)
            {
                throw new ArgumentException("input must be of type TextInput.");
            }
            _input.OptionChanged = OptionChanged;
            SetStates();
        }

        private void SetStates()
        {
            // Editing needs both the item enabled and the holder editable.
            _textbox.Enabled = _input.IsEnabled && Editable;
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;

            var bg = _input.GetOption("backgroundColor");
            // Colour options may omit the leading '#': "FF0000" is parsed as "#FF0000".
            if (!string.IsNullOrWhiteSpace(bg)) _textbox.SetBackgroundColor(Color.ParseColor(bg.StartsWith("#") ? bg : $"#{bg}"));
            var controlColor = _input.GetOption("controlColor");
            if (!string.IsNullOrWhiteSpace(controlColor)) _textbox.SetTextColor(Color.ParseColor(controlColor.StartsWith("#") ? controlColor : $"#{controlColor}"));

            // A positive MaxLength caps typed length, e.g. 10 allows ten characters; zero or less
            // sets an empty filter list, removing a limit set by an earlier call.
            if (_input.MaxLength > 0)
            {
                _textbox.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(_input.MaxLength) });
            }
            else
            {
                _textbox.SetFilters(new IInputFilter[] { });
            }

            // More than one line gives a top-aligned box that grows with its content; otherwise
            // the box is one centred line at a fixed 40 dp.
            if(_input.HasOption("lines") && _input.GetOption<int>("lines") > 1)
            {
                _textbox.SetLines(_input.GetOption<int>("lines"));
                var lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                _textbox.LayoutParameters = lp;
                _textbox.Gravity = GravityFlags.Top;
            }
            else
            {
                _textbox.SetLines(1);
                _textbox.Gravity = GravityFlags.Center;
                var lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, Context.Dip(40));
                _textbox.LayoutParameters = lp;
            }

            // Shows the stored value without echoing it back through the text handler.
            SetTextSuppressed(_input.GetValue());
        }

        private void OptionChanged(string option)
        {
            Logger.Debug($"{_input.GetTitle()} [Textbox] Option changed {option}");
            if (!option.Equals("value"))
            {
                SetStates();
            }
        }

        private void SetTextSuppressed(string value)
        {
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                // The flag works because AfterTextChanged fires synchronously during the Text
                // assignment.
                _suppressChange = true;
                _textbox.Text = value;
                // Moves the caret to the end of the new text.
                _textbox.SetSelection(_textbox.Text.Length);
                _suppressChange = false;
            }, null);
        }

        private bool _suppressChange;
        private Timer _timer;
        private EditText _textbox;
        /// <summary>
        /// Debounce wait, in milliseconds, before typed text is stored.
        /// </summary>
        private int _textChangedDelay = 300; //# delay to allow stop typing to see if they hit anything else important;
        /// <summary>
        /// Replaced on every edit by the AfterTextChanged handler.
        /// </summary>
        CancellationTokenSource cancellation = new CancellationTokenSource();
    }
}
