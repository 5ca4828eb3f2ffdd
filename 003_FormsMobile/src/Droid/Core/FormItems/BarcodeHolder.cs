/*
 * Binds a barcode form item to a text box and a scan button. Typed text reaches the item only once
 * 300 ms pass with no further edit. Scanned text is first filtered through the item's pattern,
 * then written to both the item and the box. InputSet must run before a scan, because the scan
 * path reads the item's pattern directly. Writes from SetStates go through a flag, so they start
 * no timer.
 */
using Android.Views;
using Android.Widget;
using Android.Text;
using Forms.Mobile.Droid.Extensions;
using Forms.Mobile.Components.FormItems.Inputs;
using Android.App;
using ZXing.Mobile;
using System.Text.RegularExpressions;
using System.Linq;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class BarcodeHolder : FormItemHolder
    {
        private BarcodeItem _input;
        private EditText _textbox;
        /// <summary>
        /// True only while SetTextSuppressed writes the box, so AfterTextChanged ignores that
        /// write.
        /// </summary>
        private bool _suppressChange;

		private int _textChangedDelay = 300;
		private System.Threading.Timer _timer;
       

        public static BarcodeHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItem_Barcode, vg, false);

            return new BarcodeHolder(view);
        }

        public BarcodeHolder(View itemView) : base(itemView)
        {
            _textbox = itemView.FindViewById<EditText>(Resource.Id.textBox);
            _textbox.AfterTextChanged += (s, e) => {
                // Each edit disposes the pending timer and starts a new one. Typing "a" then "b"
                // within 300 ms therefore sets the item once, to "ab", 300 ms after the "b".
                if(!_suppressChange) {
					if (_timer != null)
						_timer.Dispose();

					// The callback runs on a thread-pool thread, so its work is posted to the UI
					// thread, where a timer that a later edit has replaced is told apart and skipped.
					System.Threading.Timer timer = null;
					timer = _timer = new System.Threading.Timer(o => Application.SynchronizationContext.Post(_ => {
						timer.Dispose();
						if (_timer != timer)
							return;
						_input?.SetValue(_textbox.Text);
						_timer = null;
					}, null));

					// Due time and period are both 300 ms. After the first run _timer no longer
					// refers to this timer, so any later tick returns without setting the value.
					_timer.Change(_textChangedDelay, _textChangedDelay);
				}
            };

            itemView.FindViewById(Resource.Id.barcodeScan).Click += async (s, e) =>
            {
                MobileBarcodeScanner.Initialize(Activity.Application);
                var scanner = new MobileBarcodeScanner();

                //Start scanning
                var result = await scanner.Scan();

                if (result != null)
                {
                    var txt = result.Text;
                    if(!string.IsNullOrWhiteSpace(_input.Pattern)) {
                        // An invalid pattern throws here and is caught below, which leaves the raw
                        // scanned text.
                        try
                        {
                            var regEx = new Regex(_input.Pattern, RegexOptions.IgnoreCase);
                            var match = regEx.Match(txt);
                            if(match.Success) {
                                // A group named barcode, in any letter case, wins: pattern
                                // "ID:(?<barcode>\d+)" on "ID:1234" gives "1234". Without such a
                                // group the whole match is used, and no match keeps the raw scan.
                                var barCode = match.Groups.FirstOrDefault<Group>(g => g.Name.ToLower() == "barcode");
                                if(barCode != null) {
                                    txt = barCode.Value;
                                } else {
                                    txt = match.Value;
                                }
                            }
                        }
                        catch
                        {
                            
                        }
                    }

                    _input?.SetValue(txt);
                    // This assignment is not suppressed, so AfterTextChanged also starts the
                    // timer, which sets the same text again after the delay.
                    _textbox.Text = txt;
                }
			};
        }

        public override void Condense()
        {
            base.Condense();
        }

        public override void InputSet()
        {
            _input = Input as BarcodeItem;
            if (_input == null)
            {
                throw new System.ArgumentException("input must be of type TextInput.");
            }

            _input.OptionChanged = OptionChanged;
            SetStates();
        }

        private void SetStates()
        {
            _textbox.Enabled = _input.IsEnabled && Editable;
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;

            _textbox.SetLines(1);

            _textbox.Gravity = GravityFlags.CenterVertical;
            var lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, Context.Dip(40));
            lp.Weight = 1;
            _textbox.LayoutParameters = lp;
            SetTextSuppressed(_input.GetValue());
        }

        private void OptionChanged(string option)
        {
            Logger.Debug(_input.GetTitle() + " [Textbox] Option changed " + option);

            // A change of the option named value leaves the view alone. Any other option reapplies
            // state, layout and the stored text.
            if (!option.Equals("value"))
            {
                SetStates();
            }
        }

        private void SetTextSuppressed(string value)
        {
            Application.SynchronizationContext.Post(o => {
                _suppressChange = true;
                _textbox.Text = value;
                _textbox.SetSelection(_textbox.Text.Length);
                _suppressChange = false;
            }, null);
        }
    }
}
