/*
 * A numeric form input under the type key "calculated": its value is loaded from the "default"
 * option when options are first initialized, and reloaded whenever that option later changes.
 */
using Forms.Mobile.Components.FormItems.Inputs.Observations;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace Forms.Mobile.Components.FormItems.Inputs
{
    public class CalculatedNumberItem : Input
    {
        #region Options
        public string Expression => GetOption<string>("expression");
        #endregion

        public CalculatedNumberItem() : base("calculated")
        {
            // NumberObserver evaluates conditions on this item's value as a decimal.
            ValueObserver = new NumberObserver(this);
        }

        protected override void OptionUpdated(string option)
        {
            if (option.Equals("default"))
            {
                SetValue(GetOption("default"));
            }
        }

        protected override void OptionsInitialized()
        {
            SetValue(GetOption("default"));
        }

        protected override void CheckValidation(bool completing = false)
        {
            var current = GetValue<decimal>();
        }
    }
}
