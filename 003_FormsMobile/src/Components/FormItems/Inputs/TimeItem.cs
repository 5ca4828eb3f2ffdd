/*
 * A time form input under the type key "time". After the base option setup, an empty value is
 * filled with the current time or the "default" option, as hh:mm text.
 */
using Forms.Mobile.Components.FormItems.Inputs.Observations;
using Xamarin.Forms;
using System;
using Xamarin.Forms.Internals;

namespace Forms.Mobile.Components.FormItems.Inputs
{
    public class TimeItem : Input
    {
        #region Options
        public TimeSpan? Default => GetOption<TimeSpan?>("default");
        public TimeSpan? Min => GetOption<TimeSpan?>("min");
        public TimeSpan? Max => GetOption<TimeSpan?>("max");
        public bool DefaultToNow => GetOption<bool>("now");
        #endregion

        public TimeItem() : base("time")
        {
        }

        protected override void OptionsInitialized()
        {
            base.OptionsInitialized();

            // A value already present after base initialization is kept.
            if (string.IsNullOrWhiteSpace(GetValue()))
            {
                // The "now" option wins over "default", and with neither the value stays empty.
                if (DefaultToNow)
                {
                    // DateTime's HH and TimeSpan's hh both give 24-hour text such as 14:05. The
                    // colon is escaped because TimeSpan custom formats require it.
                    SetValue(DateTime.Now.ToString("HH\\:mm"));
                }
                else if (Default.HasValue)
                {
                    SetValue(Default.Value.ToString("hh\\:mm"));
                }
            }
        }
    }
}
