/*
 * Checks two submission queries against rows inserted straight into a fresh database. The first
 * setup has a form with one textbox question flagged "list", and two workflow runs that each hold
 * a submission answering that question. GetSubmissionsForUserAsync must show each run with its own
 * answer. The second setup stores one complete submission whose question is answered on two table
 * rows. GetCompleteSubmissionsAsync must keep each row's option state with that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Forms.Common.Forms;
using Forms.Common.Navigation;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Xunit;
using SubmissionModel = Forms.Data.Entities.Models.SubmissionModel;
using WorkflowSubmissionModel = Forms.Data.Entities.Models.WorkflowSubmissionModel;

namespace Forms.Tests.Data
{
    public class SubmissionDataTests
    {
        [Fact]
        public async Task EachWorkflowRunIsListedWithItsOwnDisplayValue()
        {
            var db = DataFixture.NewDatabase();
            var conn = db.DatabaseConnection;
            // The navigation item's TemplateID of 20 equals the WorkflowID used by the workflow
            // item and by both runs below.
            await conn.InsertAsync(new NavigationItemModel { ID = 5, Title = "Handover", TemplateID = 20 });
            await conn.InsertAsync(new FormEntity { FormID = 21, Title = "Handover notes" });
            await conn.InsertAsync(new GroupModel { FormGroupID = 210, FormID = 21 });
            await conn.InsertAsync(new QuestionModel { FormQuestionID = 2100, FormGroupID = 210, FormID = 21, FormTypeID = "textbox" });
            // The expected display pairs the "title" option with the stored answer. The "list"
            // option is set on the same question.
            await conn.InsertAllAsync(new[]
            {
                new QuestionOptionModel { QuestionID = 2100, Key = "title", Value = "Handed over to" },
                new QuestionOptionModel { QuestionID = 2100, Key = "list", Value = "true" }
            });
            await conn.InsertAsync(new WorkflowItemModel { WorkflowItemID = 201, WorkflowID = 20, FormID = 21, Display = true });

            foreach (var name in new[] { "Carol", "Dan" })
            {
                // Each name gets its own run ID and submission ID, linked by a
                // WorkflowSubmissionItemModel. The name is stored as the question's "value" option
                // state.
                var run = Guid.NewGuid();
                var notes = Guid.NewGuid();
                await conn.InsertAsync(new WorkflowSubmissionModel { WorkflowSubmissionID = run, NavigationID = 5, WorkflowID = 20, CreatedBy = 7 });
                await conn.InsertAsync(new SubmissionModel { SubmissionID = notes, NavigationID = 5, FormID = 21, CreatedBy = 7 });
                await conn.InsertAsync(new WorkflowSubmissionItemModel { WorkflowSubmissionID = run, SubmissionID = notes });
                await conn.InsertAsync(new OptionStateModel { SubmissionID = notes, QuestionID = 2100, Option = "value", Value = name });
            }

            var runs = await db.Submissions.GetSubmissionsForUserAsync(5, 7);

            // Each run must show only its own name, as a single display item. Sorting makes the
            // check independent of the order in which runs are returned.
            Assert.Equal(new[] { "Handed over to:Carol", "Handed over to:Dan" }, runs.Select(r => r.DisplayItems.Single()).Select(d => $"{d.Question}:{d.Value}").OrderBy(o => o));
        }

        [Fact]
        public async Task EachUploadedTableRowCarriesOnlyItsOwnAnswer()
        {
            var db = DataFixture.NewDatabase();
            await db.DatabaseConnection.InsertAsync(new QuestionModel { FormQuestionID = 1110, FormGroupID = 111, FormID = 11, FormTypeID = "textbox" });
            var submission = new SubmissionModel { SubmissionID = Guid.NewGuid(), FormID = 11, Complete = true };
            // Both rows answer the same question 1110 in group 111, so only Row tells the two
            // answers apart.
            foreach (var (row, material) in new[] { (0, "Paint"), (1, "Nails") })
            {
                submission.Questions.Add(new SubmissionQuestionModel
                {
                    QuestionID = 1110,
                    GroupID = 111,
                    Row = row,
                    Value = material,
                    OptionStates = new List<OptionStateModel> { new OptionStateModel { Row = row, Option = "value", Value = material } }
                });
            }
            // The submission is marked Complete so that the complete-submissions query returns it.
            await db.Submissions.InsertSubmissionAsync(submission);

            var uploaded = (await db.Submissions.GetCompleteSubmissionsAsync()).Single();

            // Each row must carry exactly one option state, its own, giving "0:Paint" and
            // "1:Nails" rather than "0:Paint,Nails".
            Assert.Equal(new[] { "0:Paint", "1:Nails" }, uploaded.Questions.OrderBy(o => o.Row).Select(q => $"{q.Row}:{string.Join(",", q.OptionStates.Select(o => o.Value))}"));
        }
    }
}
