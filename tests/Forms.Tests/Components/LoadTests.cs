/*
 * Checks that FormItemCollection.GetInputFor rebuilds an input from a question together with its
 * stored answer. The stored option states override the question's own options. A number's stored
 * value is validated as it loads, so its errors are present straight after reopening.
 */
using System.Collections.Generic;
using Forms.Common.Forms;
using Forms.Data.Entities.Models;
using Forms.Mobile.Components.FormItems;
using Forms.Mobile.Components.FormItems.Inputs;
using Xunit;

namespace Forms.Tests.Components
{
    public class LoadTests
    {
        [Fact]
        public void AReopenedQuestionGetsTheLatestStateOfEachOption()
        {
            // The question's own options start the input hidden, so the stored "visible" state of
            // "true" has to win over them.
            var question = new QuestionModel { FormQuestionID = 5, FormTypeID = "textbox", OptionsRaw = "{\"visible\":\"false\"}", Events = new List<EventModel>() };
            // Two states share the option "value". The one with ID 9, which is also listed last,
            // is expected to win, so "old" must not survive.
            var stored = new SubmissionQuestionModel
            {
                QuestionID = 5,
                OptionStates = new List<OptionStateModel>
                {
                    new OptionStateModel { OptionStateID = 4, QuestionID = 5, Option = "value", Value = "old" },
                    new OptionStateModel { OptionStateID = 6, QuestionID = 5, Option = "visible", Value = "true" },
                    new OptionStateModel { OptionStateID = 9, QuestionID = 5, Option = "value", Value = "new" }
                }
            };

            var input = FormItemCollection.GetInputFor(question, stored);

            Assert.Equal("new", input.GetValue());
            Assert.True(input.IsVisible);
        }

        [Fact]
        public void AReopenedNumberShowsTheErrorsOfItsStoredValue()
        {
            var question = new QuestionModel { FormQuestionID = 7, FormTypeID = "number", OptionsRaw = "{\"min\":\"1\",\"decimal\":\"true\"}", Events = new List<EventModel>() };
            Input Reopen(string value) => FormItemCollection.GetInputFor(question, new SubmissionQuestionModel
            {
                QuestionID = 7,
                OptionStates = new List<OptionStateModel> { new OptionStateModel { OptionStateID = 1, QuestionID = 7, Option = "value", Value = value } }
            });

            // With a minimum of 1 and decimals allowed, 4.5 passes, while 0.5 falls below the
            // minimum and produces the below-minimum message.
            Assert.Empty(Reopen("4.5").Errors);
            Assert.Equal(new[] { "Number cannot be below 1." }, Reopen("0.5").Errors);
        }
    }
}
