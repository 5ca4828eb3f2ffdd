/*
 * Evaluates text conditions against a string input without regard to case. Contains, Starts, Ends,
 * Equals and their negations are supported, and every other observation, such as ordering, yields
 * false.
 */
using System;
using System.Linq;

namespace Forms.Mobile.Components.FormItems.Inputs.Observations
{
    public class StringObserver : Observer
    {
        public StringObserver(Input input) : base(input)
        {
        }

        public override bool Validate(Observation observation, string args)
        {
            // A null input fails every observation, including the negated ones.
            if (Input.GetValue() == null)
            {
                return false;
            }

            // Both sides are upper-cased in the current culture, so the comparisons ignore case:
            // input "abc" contains "B".
            var value = Input.GetValue().ToUpper();
            var arg = args.ToUpper();

            switch (observation)
            {
                case Observation.Contains: return value.Contains(arg);
                case Observation.NotContaining: return !value.Contains(arg);
                case Observation.Starts: return value.StartsWith(arg);
                case Observation.NotStarting: return !value.StartsWith(arg);
                case Observation.Ends: return value.EndsWith(arg);
                case Observation.NotEnding: return !value.EndsWith(arg);
                case Observation.Equals: return value.Equals(arg);
                case Observation.NotEqualTo: return !value.Equals(arg);
            }

            // Ordering observations have no case here and end at this line.
            return false;
        }
    }
}
