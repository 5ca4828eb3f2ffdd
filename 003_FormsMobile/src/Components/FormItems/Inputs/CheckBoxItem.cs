namespace Forms.Mobile.Components.FormItems.Inputs
{
    /// <summary>
    /// Checkbox input
    /// </summary>
    public class CheckBoxItem : Input
    {
        /// <summary>
        /// Defines the default checkbox value
        /// </summary>
        public bool Default {
            // Read on each access, so it reflects the current option value.
            get => GetOption<bool>("default");
        }

        /// <summary>
        /// Create a new object
        /// </summary>
        public CheckBoxItem() : base("checkbox")
        {
            ValueObserver = new Observations.BoolObserver(this);
        }

        /// <summary>
        /// An option has been updated, we may need to perform a function
        /// </summary>
        /// <param name="option">The option name</param>
        protected override void OptionUpdated(string option)
        {
            if (option.Equals("default"))
            {
                // Changing the default overwrites any value already entered.
                SetValue(GetOption("default"));
            }
        }

        /// <summary>
        /// All options have been initialized from the defintion
        /// </summary>
        protected override void OptionsInitialized()
        {
            // Applies the default once all options are known, since it may arrive before or after
            // other options.
            SetValue(GetOption("default"));
        }
    }
}
