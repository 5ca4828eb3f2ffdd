using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Forms.Data.Entities.Models
{
    /// <summary>
    /// Link row between a workflow submission and one submission.
    /// </summary>
    public class WorkflowSubmissionItemModel
    {
        public Guid WorkflowSubmissionID { get; set; }
        public Guid SubmissionID { get; set; }
    }

    /// <summary>
    /// Workflow run that groups several linked submissions.
    /// </summary>
    public class WorkflowSubmissionModel
    {
        [SQLite.PrimaryKey]
        public Guid WorkflowSubmissionID { get; set; }
        public int NavigationID { get; set; }
        public int WorkflowID { get; set; }
        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        /// <summary>
        /// Holds the completion time; null means not complete.
        /// </summary>
        public DateTime? Complete { get; set; }
        public DateTime? SyncDate { get; set; }

        /// <summary>
        /// Not stored; DeleteAsync only removes the submissions listed here.
        /// </summary>
        [SQLite.Ignore]
        public List<Guid> SubmissionIDs { get; set; }

        /// <summary>
        /// Starts empty so LinkSubmission can add to it right away.
        /// </summary>
        public WorkflowSubmissionModel()
        {
            SubmissionIDs = new List<Guid>();
        }

        /// <summary>
        /// Get a workflow submission by ID.
        /// </summary>
        /// <param name="id">Workflow Submission ID.</param>
        /// <returns>Returns Workflow Submission if it exists, otherwise returns null.</returns>
        public static async Task<WorkflowSubmissionModel> GetWorkflowSubmission(Guid id)
        {
            // Returns null when no workflow submission matches the ID.
            return await DatabaseManager.Database.Submissions.GetWorkflowSubmissionAsync(id);
        }

        /// <summary>
        /// Save the workflow submission.
        /// </summary>
        public async Task SaveAsync()
        {
            // Save.
            await DatabaseManager.Database.Submissions.InsertOrReplaceWorkflowSubmission(this);
        }

        /// <summary>
        /// Delete the workflow submission.
        /// </summary>
        public async Task DeleteAsync()
        {
            // Every link and submission delete runs in one transaction so a failure rolls back the
            // database changes together and is rethrown to the caller.
            try
            {
                // Start transaction.
                DatabaseManager.Database.BeginTransaction();

                // Delete all linked submissions.
                foreach (var submissionID in SubmissionIDs)
                {
                    // Delete submission link.
                    await DatabaseManager.Database.Submissions.DeleteWorkflowSubmissionItemAsync(submissionID);

                    // Get submission by ID.
                    var submission = await FormEntity.GetSubmissionAsync(submissionID);

                    // Delete the submission.
                    if (submission != null) await submission.DeleteSubmission();
                }

                // Delete the workflow submission.
                await DatabaseManager.Database.Submissions.DeleteWorkflowSubmissionAsync(WorkflowSubmissionID);

                // Clear the submission list.
                SubmissionIDs.Clear();

                // Complete transaction.
                DatabaseManager.Database.CommitTransaction();
            }
            catch
            {
                // Rollback changes.
                DatabaseManager.Database.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Link a submission to the workflow submission
        /// </summary>
        /// <param name="submissionID">Submission to link.</param>
        public async Task LinkSubmission(Guid submissionID)
        {
            // Saved with insert-or-replace, so linking the same pair again overwrites the row.
            var item = new WorkflowSubmissionItemModel
            {
                WorkflowSubmissionID = WorkflowSubmissionID,
                SubmissionID = submissionID
            };

            // Link the submission.
            await DatabaseManager.Database.Submissions.InsertOrReplaceWorkflowSubmissionItem(item);
            // The ID is added even if already present, so the list can hold duplicates.
            SubmissionIDs.Add(submissionID);
        }

        /// <summary>
        /// Delete and unlink a submission from the workflow submission.
        /// </summary>
        /// <param name="submissionID">Submission to unlink.</param>
        public async Task DeleteSubmission(Guid submissionID)
        {
            // Delete linked submission.
            await DatabaseManager.Database.Submissions.DeleteWorkflowSubmissionItemAsync(submissionID);
            // Only the link row and the first matching ID are removed; the submission itself is
            // kept.
            SubmissionIDs.Remove(submissionID);
        }

        /// <summary>
        /// Check if the workflow submission has required submissions linked.
        /// </summary>
        /// <returns>Returns true if there are required submissions linked.</returns>
        public async Task<bool> HasRequiredSubmissions()
        {
            // The check is made against the database, not SubmissionIDs.
            return await DatabaseManager.Database.Submissions.WorkflowHasRequiredSubmissions(WorkflowSubmissionID);
        }

        /// <summary>
        /// Check if the workflow submission has submissions linked.
        /// </summary>
        /// <returns>Returns true if there are submissions linked.</returns>
        public async Task<bool> HasSubmissions()
        {
            // Reads linked rows from the database, so unsaved links in memory are not counted.
            return await DatabaseManager.Database.Submissions.WorkflowHasSubmissions(WorkflowSubmissionID);
        }

        /// <summary>
        /// Check if the workflow submission has synced submissions linked.
        /// </summary>
        /// <returns>Returns true if all submissions are synced.</returns>
        public async Task<bool> HasSyncedSubmissions()
        {
            // True only when all linked submissions are synced, by the returned description.
            return await DatabaseManager.Database.Submissions.WorkflowHasSyncedSubmissions(WorkflowSubmissionID);
        }

        /// <summary>
        /// Check if the workflow submissions have all submissions complete.
        /// </summary>
        /// <returns>Returns true if all submissions are complete.</returns>
        public async Task<bool> AllSubmissionsComplete()
        {
            // Asked of the database by WorkflowSubmissionID.
            return await DatabaseManager.Database.Submissions.WorkflowSubmissionsComplete(WorkflowSubmissionID);
        }
    }
}
