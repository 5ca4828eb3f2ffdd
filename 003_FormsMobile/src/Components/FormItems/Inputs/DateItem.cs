using System;

namespace Forms.Mobile.Components.FormItems.Inputs
{
    /// <summary>
    /// Date picker for a single date
    /// </summary>
    public class DateItem : Input
    {
        /// <summary>
        /// A date
        /// </summary>
        public DateTime? Default {
            get => GetOption<DateTime?>("default");
        }

        /// <summary>
        /// Checkbox to default to today
        /// </summary>
        public bool DefaultToToday {
            get => GetOption<bool>("today");
        }

        /// <summary>
        /// Minimum date
        /// </summary>
        public DateTime? Min {
            get => GetOption<DateTime?>("min");
        }

        /// <summary>
        /// Maximum date
        /// </summary>
        public DateTime? Max {
            get => GetOption<DateTime?>("max");
        }

        /// <summary>
        /// Create a new object
        /// </summary>
        public DateItem() : base("date")
        {
            ValueObserver = new Observations.DateObserver(this);
        }

        /// <summary>
        /// Call this function when options are initialized from the defintion
        /// </summary>
        protected override void OptionsInitialized()
        {
            // Today wins over an explicit default when both are set.
            if (DefaultToToday)
            {
                // The round-trip "o" format keeps the full date and time so it can be read back as
                // a DateTime.
                SetValue(DateTime.Today.ToString("o"));
            }
            else if (Default != null)
            {
                SetValue(Default.Value.ToString("o"));
            }
        }

        /// <summary>
        /// Check the validation on input
        /// </summary>
        /// <param name="completing">Is the validation due to completion</param>
        protected override void CheckValidation(bool completing = false)
        {
            var dateTimeValue = GetValue<DateTime>();

            // DateTime.MinValue is treated as no bound, so an unset bound never produces an error.
            if (Min != null && Min != DateTime.MinValue && dateTimeValue < Min)
            {
                // The comparison is strict, so the minimum date itself is accepted.
                Errors.Add($"Please supply a date greater than {Min.Value.ToShortDateString()}");
            }

            if (Max != null && Max != DateTime.MinValue && dateTimeValue > Max)
            {
                Errors.Add($"Please supply a date before {Max.Value.ToShortDateString()}");
            }
        }
    }
}
