/*
 * Reads and writes form submissions, multi-form workflow submissions and their answers in a local
 * SQLite database through one sqlite-net async connection. List methods first fetch overview rows
 * with raw SQL and then, row by row, add "display items": questions flagged with a 'list' option
 * set to 'true', each given its title and the row-0 stored value. Workflow lists take those
 * questions from a single display form of the workflow and read the values from that form's
 * submission inside each workflow submission. Writes and deletes that touch several tables begin a
 * transaction on the underlying connection, commit at the end, and on any exception roll back and
 * log instead of rethrowing. Sync helpers pick out complete but unsynced submissions and
 * workflows, and then stamp SyncDate once they have been sent.
 */
using Forms.Data.Entities.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using SQLite;
using Forms.Common.Forms;
using Forms.Common.Jobs;
using SubmissionModel = Forms.Data.Entities.Models.SubmissionModel;
using WorkflowSubmissionModel = Forms.Data.Entities.Models.WorkflowSubmissionModel;

namespace Forms.Data.Entities
{
    public class SubmissionData
    {
        /// <summary>
        /// Shared by every query in the class; the transactional methods reach its underlying
        /// synchronous connection through GetConnection to begin, commit or roll back.
        /// </summary>
        readonly SQLiteAsyncConnection _database;
        readonly SettingsData _settings;

        public SubmissionData(SQLiteAsyncConnection database)
        {
            _database = database;
            _settings = new SettingsData(database);
        }

        /// <summary>
        /// Picks the workflow or the plain-form listing for a navigation item, and both branches
        /// return the same overview shape.
        /// </summary>
        public async Task<List<SubmissionOverviewModel>> GetSubmissionsForUserAsync(int navigationID, int userID)
        {
            // The count is not filtered by user, so if any user has a workflow submission under
            // this navigation item, every caller gets the workflow listing, even one with no rows
            // of their own.
            var workflowSubmissionCount = await _database.Table<WorkflowSubmissionModel>().CountAsync(c => c.NavigationID == navigationID);

            if (workflowSubmissionCount > 0)
                return await GetWorkflowSubmissionsForUserAsync(navigationID, userID);

            return await GetFormSubmissionsForUserAsync(navigationID, userID);
        }

        /// <summary>
        /// True when the user has at least one submission of formID linked to the given workflow
        /// submission, and only where that form is also an item of the submission's workflow, as
        /// the join on WorkflowItemModel requires.
        /// </summary>
        public async Task<bool> HasSubmissionsForWorkflowAsync(string workflowSubmissionID, int formID, int userID)
        {
            return await _database.ExecuteScalarAsync<int>(@"
                SELECT COUNT(1)
                FROM
                    SubmissionModel s
                INNER JOIN
                    WorkflowSubmissionItemModel wsi
                    ON wsi.SubmissionID = s.SubmissionID
                INNER JOIN
                    WorkflowSubmissionModel ws
                    ON ws.WorkflowSubmissionID = wsi.WorkflowSubmissionID
                INNER JOIN
                    WorkflowItemModel wi
                    ON wi.WorkflowID = ws.WorkflowID
                    AND wi.FormID = s.FormID
                WHERE
                    ws.WorkflowSubmissionID = ?
                AND s.FormID = ?
                AND s.CreatedBy = ?", workflowSubmissionID, formID, userID) > 0;
        }

        /// <summary>
        /// Lists one user's submissions of one form within a workflow submission, using the same
        /// joins as HasSubmissionsForWorkflowAsync, so it returns rows exactly when that method
        /// returns true.
        /// </summary>
        public async Task<List<SubmissionOverviewModel>> GetSubmissionsForWorkflowAsync(string workflowSubmissionID, int formID, int userID)
        {
            // The title comes from the workflow item's Description, not from the navigation item;
            // Description is forced to an empty string and IsWorkflow to 0, because each row is a
            // single form submission.
            var subs = await _database.QueryAsync<SubmissionOverviewModel>(@"
                SELECT
                    s.SubmissionID,
                    s.NavigationID,
                    s.FormID,
                    wi.Description AS Title,
                    '' AS Description,
                    s.Complete,
                    s.SyncDate,
                    s.CreatedDate,
                    wi.Color AS IconColor,
                    0 AS IsWorkflow
                FROM
                    SubmissionModel s
                INNER JOIN
                    WorkflowSubmissionItemModel wsi
                    ON wsi.SubmissionID = s.SubmissionID
                INNER JOIN
                    WorkflowSubmissionModel ws
                    ON ws.WorkflowSubmissionID = wsi.WorkflowSubmissionID
                INNER JOIN
                    WorkflowItemModel wi
                    ON wi.WorkflowID = ws.WorkflowID
                    AND wi.FormID = s.FormID
                WHERE
                    ws.WorkflowSubmissionID = ?
                AND s.FormID = ?
                AND s.CreatedBy = ?", workflowSubmissionID, formID, userID);

            foreach (var sub in subs)
            {
                // Selects the questions of the submission's form that sit in non-header groups and
                // have a 'list' option equal to 'true'. Only QuestionID is selected, so FormTypeID
                // stays at its default on these items.
                sub.DisplayItems = await _database.QueryAsync<DisplayItem>(@"
                        SELECT 
                                q.FormQuestionID AS QuestionID 
                           FROM 
                        
                            FormEntity f 
                        INNER JOIN
                            GroupModel g
                            ON g.FormID = f.FormID
                        INNER JOIN 
                            QuestionModel q 
                            ON q.FormGroupID = g.FormGroupID 
                        INNER JOIN 
                            QuestionOptionModel o 
                            ON o.QuestionID = q.FormQuestionID 
                        WHERE 
                            f.FormID = ?
                            AND 
                            g.IsHeader = 0
                            AND 
                            o.Key = 'list' 
                            AND 
                            o.Value = 'true'", sub.FormID);

                foreach (var di in sub.DisplayItems)
                {
                    // FirstAsync throws when a listed question has no "title" option; the
                    // exception is not caught here and ends the whole listing.
                    di.Question = (await _database.Table<QuestionOptionModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.Key.Equals("title")).FirstAsync()).Value;

                    // Only the "value" option of row 0 is read, so a question answered in several
                    // rows shows its first row. A missing answer leaves Value null rather than
                    // throwing.
                    var os = await _database.Table<OptionStateModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.SubmissionID.Equals(sub.SubmissionID) && w.Row.Equals(0) && w.Option.Equals("value")).FirstOrDefaultAsync();
                    di.Value = os?.Value;
                }

            }

            return subs;

        }

        /// <summary>
        /// Lists a user's workflow submissions for a navigation item, with display values taken
        /// from one designated form of the workflow.
        /// </summary>
        public async Task<List<SubmissionOverviewModel>> GetWorkflowSubmissionsForUserAsync(int navigationID, int userID)
        {
            // WorkflowSubmissionModel.Complete is nullable here, so any non-null value is reported
            // as 1 (complete) and NULL as 0.
            var subs = await _database.QueryAsync<SubmissionOverviewModel>(@"
                SELECT
                    s.WorkflowSubmissionID AS SubmissionID,
                    s.NavigationID,
                    s.WorkflowID AS FormID,
                    n.Title,
                    n.Description,
                    CASE WHEN s.Complete IS NULL THEN 0 ELSE 1 END AS Complete,
                    s.CreatedDate,
                    s.SyncDate,
                    n.IconColor,
                    1 AS IsWorkflow
                FROM
                    WorkflowSubmissionModel s
                INNER JOIN
                    NavigationItemModel n
                    ON n.ID = s.NavigationID
                    AND n.TemplateID = s.WorkflowID
                WHERE
                    s.NavigationID = ?
                AND s.CreatedBy = ?", navigationID, userID);

            if (subs.Any())
            {
                // The workflow comes from the first row. Every row is joined to the navigation
                // item numbered navigationID through n.TemplateID = s.WorkflowID, so the rows are
                // expected to share one workflow.
                var workflowID = subs[0].FormID;
                // Takes the first workflow item flagged Display. With none, the rows are returned
                // without display items.
                var workflow = await _database.Table<WorkflowItemModel>().Where(w => w.WorkflowID == workflowID && w.Display).FirstOrDefaultAsync();

                if (workflow != null)
                {

                    // The list questions are read once for the display form and reused for every
                    // row. Only QuestionID is selected, so the copies below carry a default
                    // FormTypeID.
                    var dis = await _database.QueryAsync<DisplayItem>(@"
                            SELECT 
                                    q.FormQuestionID AS QuestionID 
                               FROM 
                        
                                FormEntity f 
                            INNER JOIN
                                GroupModel g
                                ON g.FormID = f.FormID
                            INNER JOIN 
                                QuestionModel q 
                                ON q.FormGroupID = g.FormGroupID 
                            INNER JOIN 
                                QuestionOptionModel o 
                                ON o.QuestionID = q.FormQuestionID 
                            WHERE 
                                f.FormID = ?
                                AND 
                                g.IsHeader = 0
                                AND 
                                o.Key = 'list' 
                                AND 
                                o.Value = 'true'", workflow.FormID);

                    foreach (var sub in subs)
                    {
                        // Each row gets its own copies, because Question and Value are set per row
                        // below; sharing the objects from dis would leave every row showing the
                        // last row's values.
                        sub.DisplayItems = dis.Select(d => new DisplayItem { QuestionID = d.QuestionID, FormTypeID = d.FormTypeID }).ToList();
                        // Finds this workflow submission's submission of the display form. LIMIT 1
                        // keeps one if there are several, and when there is none FirstOrDefault
                        // returns default(Guid).
                        var displaySubmissionID = (await _database.QueryScalarsAsync<Guid>(@"SELECT 
                                s.SubmissionID
                            FROM
                                SubmissionModel s
                            INNER JOIN
                                WorkflowSubmissionItemModel wsi
                                ON s.SubmissionID = wsi.SubmissionID
                            WHERE
                                wsi.WorkflowSubmissionID = ?
                            AND
                                s.FormID = ?
                            LIMIT 1
                            ", sub.SubmissionID, workflow.FormID)).FirstOrDefault();

                        foreach (var di in sub.DisplayItems)
                        {

                            var d = await _database.Table<QuestionOptionModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.Key.Equals("title")).FirstAsync();
                            di.Question = d.Value;
                            // Values are read from the display form's submission, not from the
                            // workflow submission ID, which is the SubmissionID of the overview
                            // row.
                            var os = await _database.Table<OptionStateModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.SubmissionID.Equals(displaySubmissionID) && w.Row.Equals(0) && w.Option.Equals("value")).FirstOrDefaultAsync();
                            di.Value = os?.Value;
                        }
                    }
                }
            }

            return subs;
        }

        /// <summary>
        /// Lists a user's plain form submissions for a navigation item, with display items built
        /// from each submission's own form definition.
        /// </summary>
        public async Task<List<SubmissionOverviewModel>> GetFormSubmissionsForUserAsync(int navigationID, int userID)
        {
            var subs = await _database.QueryAsync<SubmissionOverviewModel>(@"
                SELECT
                    s.SubmissionID,
                    s.NavigationID,
                    s.FormID,
                    n.Title,
                    n.Description,
                    s.Complete,
                    s.SyncDate,
                    s.CreatedDate,
                    n.IconColor,
                    0 AS IsWorkflow
                FROM
                    SubmissionModel s
                INNER JOIN
                    NavigationItemModel n
                    ON n.ID = s.NavigationID
                    AND n.TemplateID = s.FormID
                WHERE
                    s.NavigationID = ?
                AND s.CreatedBy = ?", navigationID, userID);

            foreach(var sub in subs)
            {
                // Runs per submission because each row may carry a different FormID, which costs
                // one query per row plus two per display item.
                sub.DisplayItems = await _database.QueryAsync<DisplayItem>(@"
                        SELECT 
                                q.FormQuestionID AS QuestionID 
                               FROM 
                        
                                FormEntity f 
                            INNER JOIN
                                GroupModel g
                                ON g.FormID = f.FormID
                            INNER JOIN 
                                QuestionModel q 
                                ON q.FormGroupID = g.FormGroupID 
                            INNER JOIN 
                                QuestionOptionModel o 
                                ON o.QuestionID = q.FormQuestionID 
                            WHERE 
                                f.FormID = ?
                                AND 
                                g.IsHeader = 0
                                AND 
                                o.Key = 'list' 
                                AND 
                                o.Value = 'true'", sub.FormID);

                foreach (var di in sub.DisplayItems)
                {
                    var d = await _database.Table<QuestionOptionModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.Key.Equals("title")).FirstAsync();
                    di.Question = d.Value;
                    var os = await _database.Table<OptionStateModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.SubmissionID.Equals(sub.SubmissionID) && w.Row.Equals(0) && w.Option.Equals("value")).FirstOrDefaultAsync();
                    di.Value = os?.Value;
                }

            }

            return subs;
        }

        /// <summary>
        /// Removes every submission linked to the schedule through JobSubmissionModel: header rows,
        /// stored questions and option states, and then the links themselves, all in one
        /// transaction.
        /// </summary>
        public async Task DeleteSubmissionForScheduleAsync(int scheduleID)
        {
            try
            {
                _database.GetConnection().BeginTransaction();

                // Each subquery joins its own table to JobSubmissionModel and not to
                // SubmissionModel, so deleting the header rows first does not stop the question
                // and option deletes from finding their rows.
                await _database.ExecuteAsync("DELETE FROM SubmissionModel WHERE SubmissionID IN (SELECT s.SubmissionID FROM SubmissionModel s INNER JOIN JobSubmissionModel jsm ON jsm.SubmissionID = s.SubmissionID  WHERE jsm.ScheduleID = ? )", scheduleID);
                await _database.ExecuteAsync("DELETE FROM SubmissionQuestionModel WHERE SubmissionID IN (SELECT s.SubmissionID FROM SubmissionQuestionModel s INNER JOIN JobSubmissionModel jsm ON jsm.SubmissionID = s.SubmissionID  WHERE jsm.ScheduleID = ? )", scheduleID);
                await _database.ExecuteAsync("DELETE FROM OptionStateModel WHERE SubmissionID IN (SELECT s.SubmissionID FROM OptionStateModel s INNER JOIN JobSubmissionModel jsm ON jsm.SubmissionID = s.SubmissionID  WHERE jsm.ScheduleID = ? )", scheduleID);
                // The links must go last, because every earlier statement locates its rows through
                // them.
                await _database.ExecuteAsync("DELETE FROM JobSubmissionModel WHERE ScheduleID = ? ", scheduleID);
                
                _database.GetConnection().Commit();
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so a caller sees a normal completion
                // whether or not anything was deleted.
                _database.GetConnection().Rollback();
                await Log.ErrorAsync($"Failed to delete submissions for schedule {scheduleID}.", e);
            }
        }

        /// <summary>
        /// Lists a user's workflow submissions attached to a job for one workflow, where formID is
        /// matched against WorkflowID; the display values are built as in
        /// GetWorkflowSubmissionsForUserAsync.
        /// </summary>
        public async Task<List<SubmissionOverviewModel>> GetSubmissionsForJobAsync(int jobID, int formID, int userID)
        {
            // Title, description and colour come from the FormEntity row of the workflow itself.
            // Complete is returned as stored, unlike the CASE mapping used in
            // GetWorkflowSubmissionsForUserAsync.
            var subs = await _database.QueryAsync<SubmissionOverviewModel>(@"SELECT 
                        s.WorkflowSubmissionID AS SubmissionID, 
                        s.WorkflowID AS FormID, 
                        f.Title, 
                        f.Description, 
                        s.Complete, 
                        s.SyncDate,
                        s.CreatedDate, 
                        f.Colour AS IconColor ,
                        1 AS IsWorkflow
                    FROM 
                        WorkflowSubmissionModel s 
                    INNER JOIN 
                        FormEntity f 
                        ON f.FormID = s.WorkflowID 
                    INNER JOIN 
                        JobSubmissionModel jsm 
                        ON jsm.SubmissionID = s.WorkflowSubmissionID   
                    WHERE 
                        jsm.JobID = ? 
                        AND 
                        s.WorkflowID = ? 
                        AND 
                        s.CreatedBy = ?", jobID, formID, userID);

            if(subs.Any())
            {
                var workflowID = subs[0].FormID;
                var workflow = await _database.Table<WorkflowItemModel>().Where(w => w.WorkflowID == workflowID && w.Display).FirstOrDefaultAsync();

                if(workflow != null)
                {

                    // Unlike the other display queries, this one also selects FormTypeID, so the
                    // per-row copies below keep the question type.
                    var dis = await _database.QueryAsync<DisplayItem>(@"
                            SELECT 
                                    q.FormQuestionID AS QuestionID,
                                    q.FormTypeID as FormTypeID
                               FROM 
                        
                                FormEntity f 
                            INNER JOIN
                                GroupModel g
                                ON g.FormID = f.FormID
                            INNER JOIN 
                                QuestionModel q 
                                ON q.FormGroupID = g.FormGroupID 
                            INNER JOIN 
                                QuestionOptionModel o 
                                ON o.QuestionID = q.FormQuestionID 
                            WHERE 
                                f.FormID = ?
                                AND 
                                g.IsHeader = 0
                                AND
                                o.Key = 'list' 
                                AND 
                                o.Value = 'true'", workflow.FormID);

                    foreach (var sub in subs)
                    {
                        // These are fresh copies per row for the same reason as in
                        // GetWorkflowSubmissionsForUserAsync: Question and Value differ per row.
                        sub.DisplayItems = dis.Select(d => new DisplayItem { QuestionID = d.QuestionID, FormTypeID = d.FormTypeID }).ToList();
                        var displaySubmissionID = (await _database.QueryScalarsAsync<Guid>(@"SELECT 
                                s.SubmissionID
                            FROM
                                SubmissionModel s
                            INNER JOIN
                                WorkflowSubmissionItemModel wsi
                                ON s.SubmissionID = wsi.SubmissionID
                            WHERE
                                wsi.WorkflowSubmissionID = ?
                            AND
                                s.FormID = ?
                            LIMIT 1
                            ", sub.SubmissionID, workflow.FormID)).FirstOrDefault();

                        foreach (var di in sub.DisplayItems)
                        {

                            var d = await _database.Table<QuestionOptionModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.Key.Equals("title")).FirstAsync();
                            di.Question = d.Value;
                            var os = await _database.Table<OptionStateModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.SubmissionID.Equals(displaySubmissionID) && w.Row.Equals(0) && w.Option.Equals("value")).FirstOrDefaultAsync();
                            di.Value = os?.Value;
                        }
                    }
                }
            }

            return subs;
        }

        /// <summary>
        /// Returns the user's latest submissions across all forms, newest UpdatedDate first, and at
        /// most count rows.
        /// </summary>
        public async Task<List<SubmissionOverviewModel>> GetRecentSubmissionsForUserAsync(int userID, int count)
        {
            // In SQLite, LIMIT 0 returns no rows and a negative LIMIT removes the bound.
            // IsWorkflow is not selected, so it keeps the model's default.
            var subs = await _database.QueryAsync<SubmissionOverviewModel>(@"
                SELECT 
                    s.SubmissionID,
                    s.NavigationID,
                    s.FormID, 
                    f.Title, 
                    f.Description, 
                    s.Complete, 
                    s.SyncDate,
                    s.CreatedDate, 
                    f.IconColor 
                FROM 
                    SubmissionModel s 
                INNER JOIN 
                    NavigationItemModel f 
                    ON f.TemplateID = s.FormID AND f.ID = s.NavigationID
                WHERE
                    s.CreatedBy = ?
                ORDER BY 
                    s.UpdatedDate DESC LIMIT ?", userID, count);

            foreach (var sub in subs)
            {

                // Display items here come from the questions stored with the submission, not from
                // the form definition, so only questions that were saved are listed. A question
                // saved in several rows yields one item per row.
                sub.DisplayItems = await _database.QueryAsync<DisplayItem>(@"SELECT q.QuestionID FROM SubmissionQuestionModel q INNER JOIN QuestionOptionModel o ON o.QuestionID = q.QuestionID WHERE q.SubmissionID = ? AND o.Key = 'list' AND o.Value = 'true'", sub.SubmissionID);

                foreach(var di in sub.DisplayItems)
                {

                    var d = await _database.Table<QuestionOptionModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.Key.Equals("title")).FirstAsync();
                    di.Question = d.Value;
                    var os = await _database.Table<OptionStateModel>().Where(w => w.QuestionID.Equals(di.QuestionID) && w.SubmissionID.Equals(sub.SubmissionID) && w.Row.Equals(0) && w.Option.Equals("value")).FirstOrDefaultAsync();
                    di.Value = os?.Value;
                }

            }

            return subs;
        }

        /// <summary>
        /// Deletes the submission header, its questions and its option states together. Links in
        /// WorkflowSubmissionItemModel and JobSubmissionModel are left untouched.
        /// </summary>
        public async Task DeleteSubmissionAsync(Guid submissionID)
        {
            try
            {
                _database.GetConnection().BeginTransaction();

                await _database.ExecuteAsync("DELETE FROM SubmissionModel WHERE SubmissionID = ?", submissionID);
                await _database.ExecuteAsync("DELETE FROM SubmissionQuestionModel WHERE SubmissionID = ?", submissionID);
                await _database.ExecuteAsync("DELETE FROM OptionStateModel WHERE SubmissionID = ?", submissionID);

                _database.GetConnection().Commit();
            }
            catch (Exception e)
            {
                // On failure the whole delete is rolled back, then logged and swallowed.
                _database.GetConnection().Rollback();
                await Log.ErrorAsync($"Failed to delete submission {submissionID}.", e);
            }
        }

        /// <summary>
        /// Clears a submission's answers but keeps its SubmissionModel row, for example so that the
        /// answers can then be inserted again.
        /// </summary>
        public async Task DeleteSubmissionQuestionsAsync(Guid submissionID)
        {
            try
            {
                _database.GetConnection().BeginTransaction();

                await _database.ExecuteAsync("DELETE FROM SubmissionQuestionModel WHERE SubmissionID = ?", submissionID);
                await _database.ExecuteAsync("DELETE FROM OptionStateModel WHERE SubmissionID = ?", submissionID);

                _database.GetConnection().Commit();
            }
            catch (Exception e)
            {
                _database.GetConnection().Rollback();
                await Log.ErrorAsync($"Failed to delete questions for submission {submissionID}.", e);
            }

        }

        /// <summary>
        /// A single statement with no explicit transaction; failures are logged and swallowed.
        /// </summary>
        public async Task DeleteWorkflowSubmissionItemAsync(Guid submissionID)
        {
            try
            {
                await _database.ExecuteAsync("DELETE FROM WorkflowSubmissionItemModel WHERE SubmissionID = ?", submissionID);
            }
            catch (Exception e)
            {
                await Log.ErrorAsync($"Failed to delete questions for submission {submissionID}.", e);
            }
        }

        /// <summary>
        /// Deletes only the workflow header; its item links are removed by
        /// DeleteWorkflowSubmissionItemAsync.
        /// </summary>
        public async Task DeleteWorkflowSubmissionAsync(Guid workflowSubmissionID)
        {
            try
            {
                await _database.ExecuteAsync("DELETE FROM WorkflowSubmissionModel WHERE WorkflowSubmissionID = ?", workflowSubmissionID);
            }
            catch (Exception e)
            {
                await Log.ErrorAsync($"Failed to delete questions for submission {workflowSubmissionID}.", e);
            }
        }

        /// <summary>
        /// Stores a new submission with its questions and their option states in one transaction;
        /// model.Questions and each question's OptionStates must not be null.
        /// </summary>
        public async Task InsertSubmissionAsync(SubmissionModel model, Action<string> trace = null)
        {
            try
            {
                _database.GetConnection().BeginTransaction();

                // The header is inserted before any child rows, and the children are stamped from
                // model.SubmissionID afterwards.
                await _database.InsertAsync(model);

                // The foreign keys are copied down before the inserts: every question gets the
                // submission ID, and every option state gets both its question's QuestionID and
                // the submission ID.
                foreach (var item in model.Questions)
                {
                    item.SubmissionID = model.SubmissionID;
                    foreach (var os in item.OptionStates)
                    {
                        os.QuestionID = item.QuestionID;
                        os.SubmissionID = model.SubmissionID;
                    }
                }

                // In sqlite-net, the true argument is runInTransaction. Option states are
                // flattened from all questions into one batch.
                await _database.InsertAllAsync(model.Questions, true);
                await _database.InsertAllAsync(model.Questions.SelectMany(o => o.OptionStates), true);

                _database.GetConnection().Commit();
            }
            catch (Exception e)
            {
                // The failed model is serialized to JSON into the log message so its full content
                // can be inspected.
                _database.GetConnection().Rollback();
                var sb = new StringBuilder();
                sb.AppendLine("Failed to insert submission.");
                sb.AppendLine("");
                sb.AppendLine(JsonConvert.SerializeObject(model));
                await Log.ErrorAsync(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Updates an existing submission and sorts each question and option state into insert or
        /// update, depending on whether it has been stored before.
        /// </summary>
        public async Task ReplaceSubmissionAsync(SubmissionModel model)
        {
            try
            {
                _database.GetConnection().BeginTransaction();

                // The header must already exist; UpdateAsync matches it by primary key.
                await _database.UpdateAsync(model);

                var uQuestions = new List<SubmissionQuestionModel>();
                var iQuestions = new List<SubmissionQuestionModel>();
                var uOptions = new List<OptionStateModel>();
                var iOptions = new List<OptionStateModel>();

                foreach (var item in model.Questions)
                {
                    // Questions whose SubmissionID equals Guid.Empty are stamped with the
                    // submission's ID and inserted, and all others are updated.
                    if (item.SubmissionID == Guid.Empty)
                    {
                        item.SubmissionID = model.SubmissionID;
                        iQuestions.Add(item);
                    }
                    else
                    {
                        uQuestions.Add(item);
                    }

                    foreach (var os in item.OptionStates)
                    {
                        // Option states with OptionStateID still at default(int) are inserted, and
                        // the rest are updated.
                        if (os.OptionStateID == default(int))
                        {
                            os.QuestionID = item.QuestionID;
                            // This reads item.SubmissionID after the question branch above has
                            // run, so options of a question that was just stamped receive the
                            // submission's ID and not the empty one.
                            os.SubmissionID = item.SubmissionID;
                            iOptions.Add(os);
                        }
                        else
                        {
                            uOptions.Add(os);
                        }
                    }
                }

                // Questions are written before option states. Existing questions are updated one
                // call at a time, while options go through UpdateAllAsync as a batch.
                await _database.InsertAllAsync(iQuestions, true);
                foreach (var item in uQuestions)
                {
                    await _database.UpdateAsync(item);
                }

                await _database.InsertAllAsync(iOptions, true);
                await _database.UpdateAllAsync(uOptions, true);

                _database.GetConnection().Commit();
            }
            catch (Exception e)
            {
                _database.GetConnection().Rollback();
                var sb = new StringBuilder();
                sb.AppendLine("Failed to replace submission.");
                sb.AppendLine("");
                sb.AppendLine(JsonConvert.SerializeObject(model));
                await Log.ErrorAsync(sb.ToString(), e);
            }
        }


        /// <summary>
        /// Loads one submission with all stored questions and their option states, the form used
        /// both for editing and for sending.
        /// </summary>
        public async Task<SubmissionModel> GetSubmissionAsync(Guid submissionID)
        {
            // The submission must exist: if FindAsync returns null, the next statement's
            // sub.SubmissionID throws.
            var sub = await _database.FindAsync<SubmissionModel>(w => w.SubmissionID.Equals(submissionID));
            // The inner join on QuestionModel adds the question's FormTypeID as QuestionType and
            // omits any stored question whose definition is not present.
            var questions = await _database.QueryAsync<SubmissionQuestionModel>(@"SELECT 
                        sq.ID, 
                        sq.GroupID, 
                        sq.Row, 
                        sq.QuestionID, 
                        sq.SubmissionID, 
                        sq.Option, 
                        sq.Value,
                        q.FormTypeID AS QuestionType

                    FROM 
                        SubmissionQuestionModel sq 
                    INNER JOIN 
                        QuestionModel q 
                        ON sq.QuestionID = q.FormQuestionID 
                    WHERE 
                        sq.SubmissionID = ?", sub.SubmissionID);

            sub.Questions = questions;

            foreach (var question in sub.Questions)
            {
                // Option states are matched on question, submission and row. For example, question
                // 7 saved in rows 0 and 1 has two question entries, and each loads only the
                // options of its own row.
                question.OptionStates = await _database.Table<OptionStateModel>().Where(w => w.QuestionID.Equals(question.QuestionID) && w.SubmissionID.Equals(question.SubmissionID) && w.Row.Equals(question.Row)).ToListAsync();

            }

            return sub;
        }

        /// <summary>
        /// True when a SubmissionModel row with this ID is present.
        /// </summary>
        public async Task<bool> SubmissionExistsAsync(Guid submissionID)
        {
            return await _database.Table<SubmissionModel>().CountAsync(w => w.SubmissionID.Equals(submissionID)) > 0;
        }

        /// <summary>
        /// sqlite-net's InsertOrReplace matches on the primary key, so saving again overwrites the
        /// earlier row instead of adding one.
        /// </summary>
        public async Task InsertOrReplaceWorkflowSubmission(WorkflowSubmissionModel workflowSubmission)
        {
            await _database.InsertOrReplaceAsync(workflowSubmission);
        }

        public async Task InsertOrReplaceWorkflowSubmissionItem(WorkflowSubmissionItemModel workflowSubmissionItem)
        {
            await _database.InsertOrReplaceAsync(workflowSubmissionItem);
        }

        /// <summary>
        /// Returns null when the workflow submission does not exist; otherwise SubmissionIDs lists
        /// every linked submission.
        /// </summary>
        public async Task<WorkflowSubmissionModel> GetWorkflowSubmissionAsync(Guid workflowSubmissionID)
        {
            var sub = await _database.FindAsync<WorkflowSubmissionModel>(w => w.WorkflowSubmissionID.Equals(workflowSubmissionID));

            if (sub != null)
            {
                var items = await _database.Table<WorkflowSubmissionItemModel>().Where(w => w.WorkflowSubmissionID.Equals(workflowSubmissionID)).ToListAsync();
                sub.SubmissionIDs = items.Select(s => s.SubmissionID).ToList();
            }

            return sub;
        }

        /// <summary>
        /// Finds workflows marked complete (Complete not null) but not yet synced, and fills in all
        /// of their linked submission IDs.
        /// </summary>
        public async Task<List<WorkflowSubmissionModel>> GetCompletedWorkflowsAsync()
        {
            var completedWorkflows = await _database.Table<WorkflowSubmissionModel>().Where(w => (w.Complete != null) && (w.SyncDate == null)).ToListAsync();

            foreach (var workflow in completedWorkflows)
            {
                var items = await _database.Table<WorkflowSubmissionItemModel>().Where(w => w.WorkflowSubmissionID.Equals(workflow.WorkflowSubmissionID)).ToListAsync();
                workflow.SubmissionIDs = items.Select(s => s.SubmissionID).ToList();
            }

            return completedWorkflows;
        }

        /// <summary>
        /// Finds job-linked workflow submissions that are neither complete nor synced.
        /// </summary>
        public async Task<List<WorkflowSubmissionModel>> GetWorkflowsForJobsWithCompletedSubmissionsAsync()
        {

            var workflows = await _database.QueryAsync<WorkflowSubmissionModel>(@"
                SELECT
                    ws.*
                FROM
                    WorkflowSubmissionModel ws
                INNER JOIN
                    JobSubmissionModel js
                    ON js.SubmissionID = ws.WorkflowSubmissionID
                WHERE
                    ws.Complete IS NULL 
                AND
                    ws.SyncDate IS NULL
                ");

            foreach (var workflow in workflows)
            {
                // SubmissionIDs holds only the linked submissions that are complete and already
                // synced, so a workflow can be returned with an empty list.
                var subs = await _database.QueryAsync<SubmissionModel>(@"
                SELECT 
                    s.*
                FROM 
                    SubmissionModel s
                INNER JOIN
                    WorkflowSubmissionItemModel ws
                    ON ws.SubmissionID = s.SubmissionID
                WHERE
                    s.Complete = 1
                AND     
                    s.SyncDate IS NOT NULL
                AND
                    ws.WorkflowSubmissionID = ?
                ", workflow.WorkflowSubmissionID);

                workflow.SubmissionIDs = subs.Select(s => s.SubmissionID).ToList();

            }

            return workflows;
        }

        /// <summary>
        /// Selects the complete, unsynced submissions that are ready to send, each loaded with its
        /// questions and option states.
        /// </summary>
        public async Task<List<SubmissionModel>> GetCompleteSubmissionsAsync()
        {
            // A submission qualifies when it has no workflow link, or its workflow is complete, or
            // its workflow belongs to a job. For job work, RANK over JobSubmissionStateModel by
            // Date descending, per JobID and ScheduleID, keeps the latest state. Only a latest
            // state of JobStates.Complete, or no state at all, lets the row through. Rows with
            // equal latest dates share rank 1 and can repeat a submission.
            var subs = await _database.QueryAsync<SubmissionModel>(string.Format(@"
                SELECT 
                    s.{0},
                    s.{1},
                    s.{2},
                    s.{3},
                    s.{4},
                    s.{5},
                    s.{6},
                    s.{7},
                    s.{8},
                    s.{9},
                    s.{10},
                    s.{11},
                    s.{12}
                FROM 
                    {13} s
                LEFT JOIN
                    {14} wsi
                    ON s.{15} = wsi.{16}
                LEFT JOIN
                    {17} ws
                    ON ws.{18} = wsi.{19}  
                LEFT JOIN
                    {20} js
                    ON js.{21} = ws.{22}
                LEFT JOIN
                    (
                        SELECT
                            RANK() OVER (PARTITION BY r.{23}, r.{24} ORDER BY jss.{25} DESC) As rank
                            ,r.{26}
                            ,r.{27}
                            ,jss.{28}
                        FROM
        
                            {29} as r
                        LEFT JOIN
                            {30} as jss
                            ON r.{31} = jss.{32}
                            AND r.{33} = jss.{34}

                    ) AS record
                    ON record.{35} = js.{36}
                    AND record.{37} = js.{38}
                    AND record.rank = 1
                WHERE
                    (wsi.{39} IS NULL 
                    OR ws.{40} IS NOT NULL 
                    OR js.{41} IS NOT NULL)
                AND
                    s.{42} = 1
                AND
                    s.{43} IS NULL
                AND
                    (record.{44} IS NULL OR record.{45} = {46})
                ",
                "Complete",//0
                "SyncDate",//1
                "CreatedBy",//2
                "CreatedDate",//3
                "FormID",//4
                "Latitude",//5
                "Longitude",//6
                "NavigationID",//7
                "SubmissionID",//8
                "UpdatedBy",//9
                "UpdatedDate",//10
                "CompletedLatitude",//11
                "CompletedLongitude",//12
                "SubmissionModel",//13
                "WorkflowSubmissionItemModel",//14
                "SubmissionID",//15
                "SubmissionID",//16
                "WorkflowSubmissionModel",//17
                "WorkflowSubmissionID",//18
                "WorkflowSubmissionID",//19
                "JobSubmissionModel",//20
                "SubmissionID",//21
                "WorkflowSubmissionID",//22
                "JobID",//23
                "ScheduleID",//24
                "Date",//25
                "JobID",//26
                "ScheduleID",//27
                "State",//28
                "JobRecordEntity",//29
                "JobSubmissionStateModel",//30
                "JobID",//31
                "JobID",//32
                "ScheduleID",//33
                "ScheduleID",//34
                "JobID",//35
                "JobID",//36
                "ScheduleID",//37
                "ScheduleID",//38
                "SubmissionID",//39
                "Complete",//40
                "SubmissionID",//41
                "Complete",//42
                "SyncDate",//43
                "State", //44
                "State", //45
                (int)JobStates.Complete //46
                ));

            // This repeats GetSubmissionAsync's loading for each row, using the SubmissionModel
            // already fetched instead of looking it up again.
            foreach (var sub in subs)
            {
                var questions = await _database.QueryAsync<SubmissionQuestionModel>(@"SELECT 
                        sq.ID, 
                        sq.GroupID, 
                        sq.Row, 
                        sq.QuestionID, 
                        sq.SubmissionID, 
                        sq.Option, 
                        sq.Value,
                        q.FormTypeID AS QuestionType

                    FROM 
                        SubmissionQuestionModel sq 
                    INNER JOIN 
                        QuestionModel q 
                        ON sq.QuestionID = q.FormQuestionID 
                    WHERE 
                        sq.SubmissionID = ? ", sub.SubmissionID);

                sub.Questions = questions;

                foreach (var question in sub.Questions)
                {
                    question.OptionStates = await _database.Table<OptionStateModel>().Where(w => w.QuestionID.Equals(question.QuestionID) && w.SubmissionID.Equals(question.SubmissionID) && w.Row.Equals(question.Row)).ToListAsync();

                }
            }

            return subs;
        }

        /// <summary>
        /// Finds submissions synced on or before the cutoff that are not reached from any job
        /// through a workflow, and returns them fully loaded.
        /// </summary>
        public async Task<List<SubmissionModel>> GetSyncedNonJobSubmissionsAsync(DateTime before)
        {
            // A submission with no workflow link has NULL for both left joins, so it counts as
            // non-job. Only SubmissionID is used from the rows mapped to Submission.
            var nonJobSubs = await _database.QueryAsync<Submission>(@"
                SELECT
                    sm.*
                FROM
                    SubmissionModel sm
                LEFT JOIN
                    WorkflowSubmissionItemModel wsi
                    ON sm.SubmissionID = wsi.SubmissionID
                LEFT JOIN
                    JobSubmissionModel jsm
                    ON jsm.SubmissionID = wsi.WorkflowSubmissionID
                WHERE
                    jsm.SubmissionID IS NULL             
                AND sm.SyncDate IS NOT NULL
                AND sm.SyncDate <= ?",before);

            var submissions = new List<SubmissionModel>();

            foreach(var sub in nonJobSubs)
            {
                // Each submission is reloaded through GetSubmissionAsync, one query set per
                // submission.
                submissions.Add(await GetSubmissionAsync(sub.SubmissionID));
            }

            return submissions;
        }

        /// <summary>
        /// Stamps SyncDate with the current local time, which takes the submission out of
        /// GetCompleteSubmissionsAsync.
        /// </summary>
        public async Task SetSubmissionSyncedAsync(Guid submissionID)
        {
            await _database.ExecuteAsync("UPDATE SubmissionModel SET SyncDate = ? WHERE SubmissionID = ?;", DateTime.Now, submissionID) ;
        }

        /// <summary>
        /// Stamps the workflow's SyncDate with local time, which removes it from
        /// GetCompletedWorkflowsAsync and from the job workflow query.
        /// </summary>
        public async Task SetWorkflowSyncedAsync(Guid workflowSubmissionID)
        {
            await _database.ExecuteAsync("UPDATE WorkflowSubmissionModel SET SyncDate = ? WHERE WorkflowSubmissionID = ?;", DateTime.Now, workflowSubmissionID);
        }

        public async Task<bool> WorkflowHasSubmissions(Guid workflowSubmissionID)
        {
            return await _database.Table<WorkflowSubmissionItemModel>().CountAsync(c => c.WorkflowSubmissionID.Equals(workflowSubmissionID)) > 0;
        }

        /// <summary>
        /// True once at least one linked submission has a SyncDate.
        /// </summary>
        public async Task<bool> WorkflowHasSyncedSubmissions(Guid workflowSubmissionID)
        {
            return await _database.ExecuteScalarAsync<int>(@"
                    SELECT 
                        COUNT(1) 
                    FROM 
                        WorkflowSubmissionItemModel wfsi
                    INNER JOIN
                        SubmissionModel s
                        ON s.SubmissionID = wfsi.SubmissionID
                    WHERE
                        s.SyncDate IS NOT NULL
                    AND
                        wfsi.WorkflowSubmissionID = ?
                    ", workflowSubmissionID) > 0;
        }

        /// <summary>
        /// True when every required workflow item already has at least one submission in this
        /// workflow submission. CompleteInOrder on the workflow's FormEntity makes every item count
        /// as required.
        /// </summary>
        public async Task<bool> WorkflowHasRequiredSubmissions(Guid workflowSubmissionID)
        {
            // This counts the items that are still missing. For example, with items for forms A
            // (required) and B (optional) and only B submitted, A is missing, the count is 1 and
            // the result is false. An unknown workflowSubmissionID counts nothing and returns
            // true.
            return await _database.ExecuteScalarAsync<int>(@"
                    SELECT 
                        COUNT(1) 
                    FROM
                        WorkflowSubmissionModel wfs                  
                    INNER JOIN
                        WorkflowItemModel wi
                        ON wi.WorkflowID = wfs.WorkflowID
                    LEFT JOIN (
                        SELECT
                                wfi.WorkflowSubmissionID,
                                s.FormID,
                                COUNT(1) AS CNT
                        FROM       
                            WorkflowSubmissionItemModel wfi                   
                        INNER JOIN
                            SubmissionModel s
                            ON s.SubmissionID = wfi.SubmissionID
                        GROUP BY
                            wfi.WorkflowSubmissionID,
                            s.FormID
                    ) AS subs
                    ON  subs.FormID = wi.FormID
                    AND wfs.WorkflowSubmissionID = subs.WorkflowSubmissionID
                    INNER JOIN
                        FormEntity f
                        ON f.FormID = wi.WorkflowID
                    WHERE
                        (wi.Required = 1 OR f.CompleteInOrder = 1)
                    AND  
                        subs.CNT IS NULL
                    AND 
                        wfs.WorkflowSubmissionID = ?
                    ", workflowSubmissionID) == 0;
        }

        /// <summary>
        /// True when no linked submission has Complete = 0, including when nothing is linked or the
        /// ID is unknown.
        /// </summary>
        public async Task<bool> WorkflowSubmissionsComplete(Guid workflowSubmissionID)
        {
            // The join to WorkflowItemModel repeats each submission once per workflow item, which
            // inflates the count but never changes whether it is zero.
            return await _database.ExecuteScalarAsync<int>(@"
                    SELECT 
                        COUNT(1) 
                    FROM 
                        WorkflowItemModel wi
                    INNER JOIN
                        WorkflowSubmissionModel wfs
                        ON wi.WorkflowID = wfs.WorkflowID
                    INNER JOIN
                        WorkflowSubmissionItemModel wfi
                        ON wfi.WorkflowSubmissionID = wfs.WorkflowSubmissionID
                    INNER JOIN
                        SubmissionModel s
                        ON s.SubmissionID = wfi.SubmissionID
                    WHERE
                        s.Complete = 0
                    AND wfs.WorkflowSubmissionID = ?
                    ", workflowSubmissionID) == 0;
        }
    }
}
