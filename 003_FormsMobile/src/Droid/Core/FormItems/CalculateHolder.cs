/*
 * Shows a calculated number and keeps it in step with the inputs its expression refers to. When
 * the item is added, Added pulls each {token} out of the expression and resolves it to another
 * input. It keeps each resolved input in Arguments and hooks its Changed event, so every change
 * reruns Evaluate. Evaluate substitutes current values, computes the result and writes it into the
 * text box. Typed or computed text reaches the item only after a 500 ms pause, through the
 * debounced TextChanged handler. InputSet must run before Added, since both read _input.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using CodingSeb.ExpressionEvaluator;
using Forms.Mobile.Components.FormItems.Inputs;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Text.RegularExpressions;
using Forms.Mobile.Droid.Extensions;
using System.Diagnostics;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class CalculateHolder : FormItemHolder
    {
        private CalculatedNumberItem _input;
        private EditText _editText;
        /// <summary>
        /// Set while SetNumberSuppressed writes the text, so that write does not travel back into
        /// the item through the TextChanged handler.
        /// </summary>
        private bool _suppressChanges;
        private Timer _timer;
        private int _textChangedDelay = 500; //# delay to allow stop typing to see if they hit anything else important;
        /// <summary>
        /// Replaced on every edit; cancelling the old source ends the previous edit's wait, so only
        /// the latest edit stores its text.
        /// </summary>
        CancellationTokenSource cancellation = new CancellationTokenSource();

        /// <summary>
        /// Maps each token found in the expression to the input it names; filled by Added and read
        /// by Evaluate.
        /// </summary>
        private Dictionary<string, Input> Arguments;
        private ExpressionEvaluator ExpressionEvaluator;

        public static CalculateHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_calcuated_number, vg, false);
            return new CalculateHolder(view);
        }

        public CalculateHolder(View itemView) : base(itemView)
        {
            _editText = itemView.FindViewById<EditText>(Resource.Id.textView44);
            _editText.TextChanged += async (s, e) =>
            {
                if (!_suppressChanges)
                {
                    // Swap in a fresh source before cancelling the old one, so a burst of edits
                    // leaves a single pending wait, started with the new token.
                    var localCancellation = Interlocked.Exchange(ref cancellation, new CancellationTokenSource());
                    localCancellation.Cancel();

                    await Task.Delay(_textChangedDelay, cancellation.Token)
                              .ContinueWith((t) => //give it a delay to see if anything else comes in before firing
                              {
                                  // A wait cancelled by a later edit stores nothing.
                                  if (t.IsCanceled) return;
                                  // The continuation runs off the UI thread, so the write is
                                  // posted to the main thread's context.
                                  Android.App.Application.SynchronizationContext.Post(_ =>
                                  {
                                      Console.WriteLine($"Calculated value updated {_input.ItemTypeID} {_input.UUID}");
                                      _input?.SetValue(_editText.Text);
                                  }, null);
                              });
                }
            };

            Arguments = new Dictionary<string, Input>();
            ExpressionEvaluator = new ExpressionEvaluator();
            // Makes integer literals evaluate as doubles, so an expression such as 7/2 gives 3.5
            // rather than 3.
            ExpressionEvaluator.OptionForceIntegerNumbersEvaluationsAsDoubleByDefault = true;
        }

        /// <summary>
        /// Posted to the main thread; the flag works because the TextChanged handler runs
        /// synchronously inside the Text assignment.
        /// </summary>
        private void SetNumberSuppressed(string value)
        {
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                _suppressChanges = true;
                _editText.Text = value;
                _suppressChanges = false;
            }, null);
        }

        public override void InputSet()
        {
            _input = Input as CalculatedNumberItem;
            if (_input == null) throw new ArgumentException();

            // The item calls back here when one of its options changes.
            _input.OptionChanged = OptionChanged;
            SetState();
        }

        public override void Condense()
        {
            var margins = ItemView.FindViewById<LinearLayout>(Resource.Id.textView45).LayoutParameters as ViewGroup.MarginLayoutParams;
            margins.SetMargins(0, 0, 0, 0);
            base.Condense();
        }

        private void SetState()
        {
            var bg = _input.GetOption("backgroundColor");
            // Colour options may omit the leading '#', e.g. "FF0000" is parsed as "#FF0000".
            if (!string.IsNullOrWhiteSpace(bg)) _editText.SetBackgroundColor(Android.Graphics.Color.ParseColor(bg.StartsWith("#") ? bg : $"#{bg}"));
            var controlColor = _input.GetOption("controlColor");
            if (!string.IsNullOrWhiteSpace(controlColor)) _editText.SetTextColor(Android.Graphics.Color.ParseColor(controlColor.StartsWith("#") ? controlColor : $"#{controlColor}"));

            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            // Shows the stored value without writing it back into the item.
            SetNumberSuppressed(_input.GetValue());
        }

        private void Evaluate()
        {
            try
            {
                var expression = _input.Expression;
                foreach (var argument in Arguments)
                {
                    // Each {token} is replaced by its input's value with at least two decimals and a
                    // decimal point whatever the device's culture, e.g. 3 becomes "3.00" and 1.2345
                    // becomes "1.234".
                    expression = expression.Replace("{" + argument.Key + "}", argument.Value.GetValue<decimal>().ToString("#0.00#", System.Globalization.CultureInfo.InvariantCulture));
                }
                var calc = ExpressionEvaluator.Evaluate(expression);
                // This assignment is not suppressed, so the TextChanged handler fires and, after
                // the delay, stores the computed result in the item.
                _editText.Text = calc.ToString();
                Console.WriteLine($"Calcuate changed {_editText.Text} [{_input.UUID}]");
            }
            catch(Exception ex)
            {
                // Any exception from substitution or evaluation is only logged and leaves the
                // previous text in place.
                Console.WriteLine(ex);
            }
        }

        public override void Added()
        {
            base.Added();
            // Once any token has been resolved, later calls return here, which keeps the Changed
            // handlers from being attached twice; if none resolved, the scan repeats.
            if(Arguments.Any())
            {
                return;
            }
            // The lazy pattern takes the shortest text between braces, e.g. "{a}*{b}" yields
            // tokens a and b rather than one token "a}*{b".
            MatchCollection matches = Regex.Matches(_input.Expression, @"{(?<token>.*?)}");
            foreach(Match match in matches)
            {
                string token = match.Groups["token"].Value;
                // Tokens with no matching input are not recorded and stay literally in the
                // expression.
                var formItem = _input.FindInputByToken(token);
                if (formItem != null)
                {
                    formItem.Changed += (s, e) => Evaluate();
                    Arguments.Add(token, formItem);
                }
            }

            // Computes straight away so the field shows a result before any referenced input
            // changes.
            Evaluate();
        }

        private void OptionChanged(string option)
        {
            Data.Services.Logger.Debug($"{_input.GetTitle()} [Number] Option changed {option}");
            // A value option change leaves the view alone; only other options, such as colours or
            // visibility, rerun SetState.
            if (!option.Equals("value"))
            {
                SetState();
            }
        }
    }
}
