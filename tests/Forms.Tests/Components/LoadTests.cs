using System.Collections.Generic;
using Forms.Common.Forms;
using Forms.Data.Entities.Models;
using Forms.Mobile.Components.FormItems;
using Xunit;

namespace Forms.Tests.Components
{
    public class LoadTests
    {
        [Fact]
        public void AReopenedQuestionGetsTheLatestStateOfEachOption()
        {
            var question = new QuestionModel { FormQuestionID = 5, FormTypeID = "textbox", OptionsRaw = "{\"visible\":\"false\"}", Events = new List<EventModel>() };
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
    }
}
