/*
 * Checks the rules read from a question's options. Required is checked by the collection's
 * Validate only when completing is requested. Min and max apply to number and date inputs, and
 * SetValue returns false and fills Errors when a value is out of range.
 */
using Forms.Mobile.Components.FormItems;
using Forms.Mobile.Components.FormItems.Inputs;
using Xunit;

namespace Forms.Tests.Components
{
    public class ValidationTests
    {
        [Fact]
        public void RequiredIsCheckedOnlyWhenCompleting()
        {
            var items = new ObservableFormItemCollection();
            var name = ObserverTests.Question(1, "textbox", "{\"title\":\"Name\",\"required\":\"true\"}");
            items.Add(name);

            // Without the completing flag, the empty required field passes. Validate(true) fails
            // and records a message built from the title "Name".
            Assert.True(items.Validate());
            Assert.False(items.Validate(true));
            Assert.Equal(new[] { "Name required." }, name.Errors);

            name.SetValue("Ann");
            Assert.True(items.Validate(true));
        }

        [Fact]
        public void NumberMustLieWithinMinAndMax()
        {
            var number = ObserverTests.Question(1, "number", "{\"min\":\"2\",\"max\":\"10\"}");

            // The bounds are inclusive: 10 equals the max and is accepted.
            Assert.False(number.SetValue("11"));
            Assert.Equal(new[] { "Number cannot be greater than 10." }, number.Errors);
            Assert.False(number.SetValue("1"));
            Assert.Equal(new[] { "Number cannot be below 2." }, number.Errors);
            Assert.True(number.SetValue("10"));
        }

        [Fact]
        public void DateMustLieWithinMinAndMax()
        {
            var date = ObserverTests.Question(1, "date", "{\"min\":\"2024-01-10\",\"max\":\"2024-01-20\"}");

            Assert.False(date.SetValue("2024-01-05"));
            Assert.False(date.SetValue("2024-01-25"));
            // The minimum date itself is accepted, so the lower bound is inclusive here as well.
            Assert.True(date.SetValue("2024-01-10"));
        }
    }
}
