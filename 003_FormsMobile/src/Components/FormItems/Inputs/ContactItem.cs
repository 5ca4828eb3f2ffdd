/*
 * A form input under the type key "contact". Its value is loaded from the "default" option at
 * initialization and reloaded on each later change to that option, and it assigns no value
 * observer.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Forms.Mobile.Components.FormItems.Inputs
{
    public class ContactItem : Input
    {
        public string Contact { get; private set; }
        public string Address { get; private set; }
        public ContactItem() : base("contact")
        {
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
