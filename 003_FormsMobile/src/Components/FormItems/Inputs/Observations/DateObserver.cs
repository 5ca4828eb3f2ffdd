/*
 * Evaluates a condition against a date input. Text observations (Contains, Starts, Ends and their
 * negations) work on the input's raw string. Equality and ordering observations parse the
 * configured value as a DateTime and compare it with the input read as a DateTime. Any observation
 * not listed yields false.
 */
using System;
using System.Linq;

namespace Forms.Mobile.Components.FormItems.Inputs.Observations
{
    public class DateObserver : Observer
    {
        public DateObserver(Input input) : base(input)
        {
        }

        public override bool Validate(Observation observation, string value)
        {
            // When parsing fails, every date comparison below returns false, including both Equals
            // and NotEqualTo, while the text cases still run on the raw strings.
            var result = DateTime.TryParse(value, out DateTime d);

            switch (observation)
            {
                // The text cases compare the input's stored string as written, case-sensitively,
                // not a parsed date.
                case Observation.Contains: return Input.GetValue().Contains(value);
                case Observation.NotContaining: return !Input.GetValue().Contains(value);
                case Observation.Equals: if (!result) { return false; } return (d == Input.GetValue<DateTime>());
                case Observation.NotEqualTo: if (!result) { return false; } return (d != Input.GetValue<DateTime>());
                case Observation.Starts: return Input.GetValue().StartsWith(value);
                case Observation.NotStarting: return !Input.GetValue().StartsWith(value);
                case Observation.Ends: return Input.GetValue().EndsWith(value);
                case Observation.NotEnding: return !Input.GetValue().EndsWith(value);
                // The input is on the left, so LowerThan means the input is earlier than the
                // configured date.
                case Observation.LowerThan: if (!result) { return false; } return Input.GetValue<DateTime>() < d;
                // Each Not variant is the exact complement of its partner, so NotLowerThan is the
                // same test as GreaterThanEqual.
                case Observation.NotLowerThan: if (!result) { return false; } return Input.GetValue<DateTime>() >= d;
                case Observation.LowerThanEqual: if (!result) { return false; } return Input.GetValue<DateTime>() <= d;
                case Observation.NotLowerThanEqual: if (!result) { return false; } return Input.GetValue<DateTime>() > d;
                case Observation.GreaterThan: if (!result) { return false; } return Input.GetValue<DateTime>() > d;
                case Observation.NotGreaterThan: if (!result) { return false; } return Input.GetValue<DateTime>() <= d;
                case Observation.GreaterThanEqual: if (!result) { return false; } return Input.GetValue<DateTime>() >= d;
                case Observation.NotGreaterThanEqual: if (!result) { return false; } return Input.GetValue<DateTime>() < d;
            }

            // Reached only by observations without a case above.
            return false;
        }
    }
}
