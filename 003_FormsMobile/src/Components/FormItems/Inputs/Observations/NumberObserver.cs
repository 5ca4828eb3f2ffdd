/*
 * Evaluates a condition against a numeric input by parsing both the input and the configured value
 * as decimals. Starts and Ends compare the numbers' text forms, and the other cases compare
 * numerically. An empty input, and observations with no case here such as Contains, yield false.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Forms.Mobile.Components.FormItems.Inputs.Observations
{
    public class NumberObserver : Observer
    {
        public NumberObserver(Input input) : base(input)
        {
        }

        public override bool Validate(Observation observation, string args)
        {
            // A blank input fails every observation before any parsing is tried.
            if (string.IsNullOrWhiteSpace(Input.GetValue()))
            {
                return false;
            }

            // decimal.Parse throws on non-numeric text in either the input or the configured value.
            // The input is read in the current culture, the configured value, as the form holds
            // it, in the invariant one.
            var a = decimal.Parse(Input.GetValue());
            var b = decimal.Parse(args, System.Globalization.CultureInfo.InvariantCulture);

            switch (observation)
            {
                // The decimals' ToString text is compared, so input 125 with value 12 gives
                // "125".StartsWith("12"), which is true. Decimal keeps its scale, so 12.5 and
                // 12.50 differ as text but are equal for Equals.
                case Observation.Starts: return a.ToString().StartsWith(b.ToString());
                case Observation.NotStarting: return !a.ToString().StartsWith(b.ToString());
                case Observation.Ends: return a.ToString().EndsWith(b.ToString());
                case Observation.NotEnding: return !a.ToString().EndsWith(b.ToString());
                case Observation.Equals: return a == b;
                case Observation.NotEqualTo: return a != b;
                // The input is on the left: GreaterThan with input 10 and value 7 is 10 > 7, which
                // is true.
                case Observation.GreaterThan: return a > b;
                case Observation.NotGreaterThan: return a <= b;
                case Observation.GreaterThanEqual: return a >= b;
                case Observation.NotGreaterThanEqual: return a < b;
                case Observation.LowerThan: return a < b;
                case Observation.NotLowerThan: return a >= b;
                case Observation.LowerThanEqual: return a <= b;
                case Observation.NotLowerThanEqual: return a > b;
            }

            // Reached by observations without a case here, including Contains and NotContaining.
            return false;
        }
    }
}
