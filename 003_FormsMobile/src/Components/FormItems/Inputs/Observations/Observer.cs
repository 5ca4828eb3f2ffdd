
/*
 * Base for condition checks: each subclass compares the Input it is built with against a
 * configured value.
 */
namespace Forms.Mobile.Components.FormItems.Inputs.Observations
{
    public abstract class Observer
    {
        public Input Input { get; }

        public abstract bool Validate(Observation observation, string value);

        public Observer(Input input)
        {
            Input = input;
        }
    }
}
