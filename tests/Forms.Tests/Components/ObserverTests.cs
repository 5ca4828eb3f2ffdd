/*
 * Exercises the Observer that each input exposes through ValueObserver. An Observer answers an
 * Observation, such as contains, starts, equals, greater than or one of their negations, against a
 * configured comparison value. Question builds an input from a bare QuestionModel with no stored
 * answer, and Valued sets a value on such an input and returns its observer. Text, number, date
 * and checkbox inputs are each tested for how they compare. The last test wires three questions
 * into an ObservableFormItemCollection to show how event conditions combine their observations.
 */
using System.Collections.Generic;
using System.Globalization;
using Forms.Common.Forms;
using Forms.Mobile.Components.FormItems;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Components.FormItems.Inputs.Observations;
using Xunit;

namespace Forms.Tests.Components
{
    public class ObserverTests
    {
        /// <summary>
        /// Shared with ValidationTests. The null second argument means no stored submission answer
        /// is supplied, so the input starts from the question alone.
        /// </summary>
        internal static Input Question(int id, string type, string options, params EventModel[] events)
        {
            return FormItemCollection.GetInputFor(new QuestionModel { FormQuestionID = id, FormTypeID = type, OptionsRaw = options, Events = new List<EventModel>(events) }, null);
        }

        /// <summary>
        /// The options are the empty JSON object "{}", so no min, max or required setting is
        /// present when the value is set.
        /// </summary>
        static Observer Valued(string type, string value)
        {
            var input = Question(1, type, "{}");
            input.SetValue(value);
            return input.ValueObserver;
        }

        [Fact]
        public void TextComparesWithoutCase()
        {
            var text = Valued("textbox", "Hello World");

            // Case is ignored on both sides. "lo wo" is found in "Hello World", and "LO" is found
            // as well, which makes NotContaining false.
            Assert.True(text.Validate(Observation.Contains, "lo wo"));
            Assert.False(text.Validate(Observation.NotContaining, "LO"));
            Assert.True(text.Validate(Observation.Starts, "hello"));
            Assert.True(text.Validate(Observation.NotStarting, "world"));
            Assert.True(text.Validate(Observation.Ends, "WORLD"));
            Assert.False(text.Validate(Observation.NotEnding, "world"));
            Assert.True(text.Validate(Observation.Equals, "hello world"));
            Assert.False(text.Validate(Observation.NotEqualTo, "HELLO WORLD"));
            // Ordering comparisons are expected to be false for text, even though "Hello World"
            // would sort after "a".
            Assert.False(text.Validate(Observation.GreaterThan, "a"));
        }

        [Fact]
        public void NumberComparesAsDecimalAndBlankNeverMatches()
        {
            // The stored text is "12.50", but equality and ordering are numeric, so "12.5" and
            // "12.50" compare as equal.
            var number = Valued("number", "12.50");

            Assert.True(number.Validate(Observation.Equals, "12.5"));
            Assert.False(number.Validate(Observation.NotEqualTo, "12.5"));
            Assert.True(number.Validate(Observation.GreaterThan, "12"));
            Assert.False(number.Validate(Observation.NotGreaterThan, "12"));
            Assert.True(number.Validate(Observation.GreaterThanEqual, "12.5"));
            Assert.True(number.Validate(Observation.LowerThan, "13"));
            Assert.True(number.Validate(Observation.LowerThanEqual, "12.50"));
            Assert.True(number.Validate(Observation.NotLowerThan, "12.5"));
            // Starts "12" and Ends "50" hold against the raw text "12.50". Contains "2" is
            // expected to be false, even though that text holds a 2.
            Assert.True(number.Validate(Observation.Starts, "12"));
            Assert.True(number.Validate(Observation.Ends, "50"));
            Assert.False(number.Validate(Observation.Contains, "2"));

            // A blank number never matches, so even NotEqualTo "1" is false.
            Assert.False(Valued("number", "").Validate(Observation.NotEqualTo, "1"));

            // On a device with a decimal comma the form's configured value is still read as written.
            var culture = CultureInfo.CurrentCulture;
            // The culture is swapped inside try so that finally restores it even when the
            // assertion throws. This keeps later tests on the original culture.
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
                // fi-FI writes decimals with a comma, yet "12.5" must still be read as twelve and
                // a half, so 13 is greater.
                Assert.True(Valued("number", "13").Validate(Observation.GreaterThan, "12.5"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DateComparesParsedDatesAndRawText()
        {
            // Ordering uses the parsed dates, so 2024-03-15 falls before 2024-03-16. Contains,
            // Starts and Ends match against the raw text "2024-03-15".
            var date = Valued("date", "2024-03-15");

            Assert.True(date.Validate(Observation.Equals, "2024-03-15"));
            Assert.True(date.Validate(Observation.NotEqualTo, "2024-03-16"));
            Assert.True(date.Validate(Observation.LowerThan, "2024-03-16"));
            Assert.False(date.Validate(Observation.NotLowerThanEqual, "2024-03-15"));
            Assert.True(date.Validate(Observation.GreaterThan, "2024-03-14"));
            Assert.True(date.Validate(Observation.GreaterThanEqual, "2024-03-15"));
            Assert.True(date.Validate(Observation.Contains, "-03-"));
            Assert.True(date.Validate(Observation.Starts, "2024"));
            Assert.False(date.Validate(Observation.NotEnding, "15"));
            // An unparsable comparison value makes even NotEqualTo false, the same as a blank
            // number does.
            Assert.False(date.Validate(Observation.NotEqualTo, "not a date"));
        }

        [Fact]
        public void BoolComparesParsedValues()
        {
            // The stored "True" equals "true" once both are parsed. "yes" is not a bool value, so
            // Equals fails. Contains matches "TRUE" while ignoring case.
            var checkbox = Valued("checkbox", "True");

            Assert.True(checkbox.Validate(Observation.Equals, "true"));
            Assert.True(checkbox.Validate(Observation.NotEqualTo, "false"));
            Assert.False(checkbox.Validate(Observation.Equals, "yes"));
            Assert.True(checkbox.Validate(Observation.Contains, "TRUE"));
        }

        [Fact]
        public void ObservationsInAConditionAreAndedAndConditionsAreOred()
        {
            // The event sets visible to true when either condition holds: question 1 equals "a"
            // and question 2 is above 5, or question 1 equals "b".
            var show = new EventModel
            {
                Property = "visible",
                Value = "true",
                Conditions = new List<ConditionModel>
                {
                    new ConditionModel { Observations = new List<ObservationModel>
                    {
                        new ObservationModel { QuestionID = 1, ObservationType = "Equals", Value = "a" },
                        new ObservationModel { QuestionID = 2, ObservationType = "GreaterThan", Value = "5" }
                    } },
                    new ConditionModel { Observations = new List<ObservationModel>
                    {
                        new ObservationModel { QuestionID = 1, ObservationType = "Equals", Value = "b" }
                    } }
                }
            };

            // Each call builds a fresh collection and a fresh target, so values set in the first
            // scenario do not carry into the second.
            Input Build(out Input first, out Input second)
            {
                var items = new ObservableFormItemCollection();
                first = Question(1, "textbox", "{}");
                second = Question(2, "number", "{}");
                // The target starts hidden through its own options, so only the event can make it
                // visible.
                var target = Question(3, "textbox", "{\"visible\":\"false\"}", show);
                items.AddRange(new FormItem[] { first, second, target });
                // BindEvents runs after all three questions are added, so questions 1 and 2, which
                // the observations refer to, are already in the collection.
                items.BindEvents();
                return target;
            }

            var both = Build(out var text, out var number);
            text.SetValue("a");
            number.SetValue("3");
            // With "a" and 3, only the first observation of the first condition holds. The AND
            // fails and the target stays hidden. Raising the number to 6 satisfies both
            // observations.
            Assert.False(both.IsVisible);
            number.SetValue("6");
            Assert.True(both.IsVisible);

            var other = Build(out text, out _);
            // "b" alone satisfies the second condition, which shows that conditions are ORed. The
            // number question is never set here.
            text.SetValue("b");
            Assert.True(other.IsVisible);
        }
    }
}
