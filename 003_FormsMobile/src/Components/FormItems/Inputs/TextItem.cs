/*
 * A text form input under the type key "textbox". Its value comes from the "default" option at
 * initialization and on each later change, and a StringObserver evaluates conditions on it.
 */
using Forms.Mobile.Components.FormItems.Inputs.Observations;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace Forms.Mobile.Components.FormItems.Inputs
{
    public class TextItem : Input
    {
        #region Options
        /// <summary>
        /// Read from the "max" option each time it is accessed.
        /// </summary>
        public int MaxLength => GetOption<int>("max");
        public string Default => GetOption("default");
        #endregion

        public TextItem() : base("textbox")
        {
            ValueObserver = new StringObserver(this);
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
    }
}
