/*
 * An observer checks a string argument and returns whether it passes; the Observation enum lists
 * the comparisons it can make.
 */
namespace Forms.Mobile.Components.FormItems.Inputs.Observations
{
    public interface IObserver
    {
        bool Validate(string args);
    }

    public enum Observation
    {
        Contains = 0,
        Equals = 1,
        Starts = 2,
        Ends = 3,
        LowerThan = 4,
        LowerThanEqual = 5,
        GreaterThan = 6,
        GreaterThanEqual = 7,
        /// <summary>
        /// Each negated value is its positive counterpart plus 8, e.g. Contains 0 and NotContaining
        /// 8, or GreaterThanEqual 7 and NotGreaterThanEqual 15.
        /// </summary>
        NotContaining = 8,
        NotEqualTo = 9,
        NotStarting = 10,
        NotEnding = 11,
        NotLowerThan = 12,
        NotLowerThanEqual = 13,
        NotGreaterThan =  14,
        NotGreaterThanEqual = 15
    }
}
