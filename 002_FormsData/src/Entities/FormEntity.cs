/*
 * Wraps a form's settings and passes submission and workflow reads and writes through to the
 * Submissions and Forms stores on DatabaseManager.Database. Some instance methods supply this
 * entity's FormID to the store, while the static methods take the form ID as an argument, so they
 * work without loading a form first. GetAsync logs every existing form ID when a lookup fails,
 * then still returns null.
 */
namespace Forms.Data.Entities
{
    using Forms.Data.Entities.Models;
    using Forms.Data.Services;
    using Forms.Common.Forms;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System;
    using SubmissionModel = Forms.Data.Entities.Models.SubmissionModel;

    public class FormEntity : FormModel
    {
        public FormEntity()
        {            
        }

        /// <summary>
        /// Assigns the model's properties one at a time, so a property added to FormModel but not
        /// listed here keeps its default value.
        /// </summary>
        public FormEntity(FormModel model)
        {
            Colour = model.Colour;
            Description = model.Description;
            FormID = model.FormID;
            Groups = model.Groups;
            IsActive = model.IsActive;
            Landscape = model.Landscape;
            Title = model.Title;
            WorkflowItems = model.WorkflowItems;
            CompleteInOrder = model.CompleteInOrder;
            RequiresFirstForm = model.RequiresFirstForm;
            OpenFirstFormOnStart = model.OpenFirstFormOnStart;
            Documents = model.Documents;
        }

        public async Task InsertSubmissionAsync(SubmissionModel submission, Action<string> trace = null)
        {
            // Overwrites whatever FormID the caller set, so the submission is stored against this
            // form.
            submission.FormID = FormID;
            await DatabaseManager.Database.Submissions.InsertSubmissionAsync(submission, trace);
        }

        public async Task UpdateSubmissionAsync(SubmissionModel submission)
        {
            // this only updates the submission table, use UpdateSubmissionAndQuestionsAsync to update questions with a submission
            await DatabaseManager.Database.Submissions.ReplaceSubmissionAsync(submission);
        }

        /// <summary>
        /// Unlike UpdateSubmissionAsync, this also sets FormID and deletes the stored questions for
        /// the SubmissionID before replacing the submission row.
        /// </summary>
        public async Task UpdateSubmissionAndQuestionsAsync(SubmissionModel submission)
        {
            submission.FormID = FormID;

            await DatabaseManager.Database.Submissions.DeleteSubmissionQuestionsAsync(submission.SubmissionID);
            await DatabaseManager.Database.Submissions.ReplaceSubmissionAsync(submission);
        }

        /// <summary>
        /// This entity's FormID is not passed, so the results depend only on navigationID and
        /// userID.
        /// </summary>
        public async Task<List<SubmissionOverviewModel>> GetSubmissionsAsync(int navigationID, int userID)
        {
            return await DatabaseManager.Database.Submissions.GetSubmissionsForUserAsync(navigationID, userID);
        }

        public async Task<List<SubmissionOverviewModel>> GetSubmissionsForWorkflowAsync(string workflowSubmissionID, int userID)
        {
            return await DatabaseManager.Database.Submissions.GetSubmissionsForWorkflowAsync(workflowSubmissionID, FormID, userID);
        }

        /// <summary>
        /// Static counterpart of the instance overload, for callers that have only a form ID.
        /// </summary>
        public static async Task<List<SubmissionOverviewModel>> GetSubmissionsForWorkflowAsync(string workflowSubmissionID, int formID, int userID)
        {
            return await DatabaseManager.Database.Submissions.GetSubmissionsForWorkflowAsync(workflowSubmissionID, formID, userID);
        }

        public static async Task<bool> HasSubmissionsForWorkflowAsync(string workflowSubmissionID, int formID, int userID)
        {
            return await DatabaseManager.Database.Submissions.HasSubmissionsForWorkflowAsync(workflowSubmissionID, formID, userID);
        }

        public async Task<List<SubmissionOverviewModel>> GetSubmissionsForJobAsync(int jobID)
        {
            // The user comes from Identity.Current rather than a parameter, so results follow
            // whoever is currently signed in.
            return await DatabaseManager.Database.Submissions.GetSubmissionsForJobAsync(jobID, FormID, Identity.Current.UserID);
        }

        public static async Task<FormEntity> GetAsync(int formID)
        {
            var form = await DatabaseManager.Database.Forms.Get(formID);
            if(form == null)
            {
                // For example, if forms 1, 2 and 5 exist, the log lists "1,2,5". This needs a
                // second query and runs only on a miss.
                string allForms = string.Join(",", (await DatabaseManager.Database.Forms.GetAllForms()).Select(s => s.FormID.ToString()));
                Logger.Log($"Form {formID} does not exist - all forms available:\r\n{allForms}", "");
            }

            // May be null; callers must check before using the result.
            return form;
        }

        public static async Task<List<WorkflowItemOverviewModel>> GetWorkflowAsync(int formID, Guid? workflowSubmissionID)
        {
            return await DatabaseManager.Database.Forms.GetWorkflowAsync(formID, workflowSubmissionID);
        }

        public static async Task<SubmissionModel> GetSubmissionAsync(Guid submissionID)
        {
            return await DatabaseManager.Database.Submissions.GetSubmissionAsync(submissionID);
        }

        public static async Task<bool> SubmissionExistsAsync(Guid submissionID)
        {
            return await DatabaseManager.Database.Submissions.SubmissionExistsAsync(submissionID);
        }

        public static async Task<bool> IsFormWorkflow(int formID)
        {
            return await DatabaseManager.Database.Forms.IsWorkflowAsync(formID);
        }
    }
}
