/*
 * Evaluates a condition against a boolean input: NotEqualTo holds when the configured value
 * differs from the input, and every other observation is treated as equality.
 */
using Forms.Data.Services;

namespace Forms.Mobile.Components.FormItems.Inputs.Observations
{
    public class BoolObserver : Observer
    {
        public BoolObserver(Input input) : base(input)
        {
        }

        public override bool Validate(Observation observation, string value)
        {
            Logger.Debug($"{nameof(BoolObserver)} validate {Input.GetValue<bool>()} {observation} {value}");

            // bool.TryParse ignores case, and text it cannot parse, such as "yes", leaves b false,
            // so it matches an input that is false.
            bool.TryParse(value, out bool b);

            if (observation == Observation.NotEqualTo)
            {
                return !(b == Input.GetValue<bool>());
            }

            return b == Input.GetValue<bool>();
        }
    }
}
