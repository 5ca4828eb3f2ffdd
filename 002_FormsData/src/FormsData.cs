/*
 * Reads and writes stored form definitions through one async SQLite connection. A form is a tree:
 * groups, then questions, then events, then conditions, then observations. Groups and questions
 * also have key/value option rows, and the form has workflow items and documents linked through
 * FormDocument rows. Get loads the tree one level at a time, and Delete uses Get so it can remove
 * children before their parents. AddAllAsync bulk-inserts many forms in one transaction on a
 * background thread, while InsertOrReplaceAsync upserts one form and rewrites its option and
 * document rows. The remaining methods return counts, flags, an active-form overview and per-item
 * submission figures for a workflow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;

using SQLite;

using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Forms.Common.Forms;
using FormOverviewModel = Forms.Data.Entities.Models.FormOverviewModel;
using SubmissionModel = Forms.Data.Entities.Models.SubmissionModel;
using WorkflowSubmissionModel = Forms.Data.Entities.Models.WorkflowSubmissionModel;

namespace Forms.Data
{
    /// <summary>
    /// Has no state besides the connection, so every call reads or writes the database directly.
    /// </summary>
    public class FormsData
    {
        /// <summary>
        /// All methods go through this connection, and the two bulk writers also open transactions
        /// on its underlying synchronous connection via GetConnection.
        /// </summary>
        private readonly SQLiteAsyncConnection _database;

        /// <summary>
        /// The caller supplies the connection and keeps control of its lifetime and schema setup.
        /// </summary>
        public FormsData(SQLiteAsyncConnection database)
        {
            this._database = database;
        }

        /// <summary>
        ///     Deleting an existing object. Bottom to top process.  Ensure Foreign Key constraints are met.
        /// </summary>
        /// <param name="formID"></param>
        /// <returns></returns>
        public async Task Delete(int formID)
        {
            // Loads the full tree first so the children can be deleted before their parents; if no
            // form has this ID, nothing is deleted and no error is raised.
            FormEntity form = await Get(formID);

            // Form Exists
            if (form != null)
            {
                foreach (GroupModel group in form.Groups)
                {
                    // Option rows live in their own table keyed by the group's ID, so they are
                    // removed by SQL before the group row they refer to.
                    await this._database.ExecuteAsync("DELETE FROM GroupOptionModel WHERE GroupID = ?", group.FormGroupID);

                    foreach (QuestionModel question in group.Questions)
                    {
                        await this._database.ExecuteAsync("DELETE FROM QuestionOptionModel WHERE QuestionID = ?", question.FormQuestionID);
                        // Each question's option rows are removed before the question itself,
                        // matching the bottom-to-top order.
                        await this._database.DeleteAsync(question);
                    }

                    await this._database.DeleteAsync(group);
                }

                // The form row goes last, after every group under it has been removed.
                await this._database.DeleteAsync(form);
            }
        }

        /// <summary>
        ///     Retrieve all Forms available without any child entity datasets
        /// </summary>
        /// <returns></returns>
        public async Task<List<FormEntity>> GetAllForms()
        {
            // Returns only the FormEntity rows, so Groups, WorkflowItems and Documents on the
            // results are not filled in by this call.
            return await this._database.Table<FormEntity>().ToListAsync();
        }

        /// <summary>
        ///     Retrieve an entity by its primary key. Form identifier
        /// </summary>
        /// <param name="formID"></param>
        /// <returns></returns>
        public async Task<FormEntity> Get(int formID)
        {
            // FindAsync with a predicate yields the first matching row or null, and the null case
            // returns at once without loading any children.
            FormEntity form = await this._database.FindAsync<FormEntity>(f => f.FormID.Equals(formID));

            if (form == null) { return null; }

            // Each level issues one query per parent. For example, 2 groups holding 3 questions
            // each cost 1 group query, 2 question queries and 6 event queries, plus more for
            // conditions and observations.
            form.Groups = await this._database
                                     .Table<GroupModel>()
                                     .Where(w => w.FormID.Equals(formID))
                                     .ToListAsync();

            foreach (GroupModel group in form.Groups)
            {
                group.Questions = await this._database
                                            .Table<QuestionModel>()
                                            .Where(w => w.FormGroupID.Equals(group.FormGroupID))
                                            .ToListAsync();

                foreach (QuestionModel question in group.Questions)
                {
                    // The form's ID is copied onto each loaded question in memory, so callers see
                    // it whatever the stored question row holds.
                    question.FormID = form.FormID;

                    question.Events = await this._database
                                                  .Table<EventModel>()
                                                  .Where(w => w.QuestionID.Equals(question.FormQuestionID))
                                                  .ToListAsync();

                    foreach (EventModel ev in question.Events)
                    {
                        ev.Conditions = await this._database
                                                .Table<ConditionModel>()
                                                .Where(w => w.EventID.Equals(ev.ID))
                                                .ToListAsync();

                        foreach (ConditionModel condition in ev.Conditions)
                        {
                            condition.Observations = await this._database
                                                               .Table<ObservationModel>()
                                                               .Where(w => w.ConditionID.Equals(condition.ConditionID))
                                                               .ToListAsync();
                        }
                    }
                }
            }

            // Workflow items are matched on WorkflowID equal to the form's ID, so the form acts as
            // the workflow, and they come back in ascending Order.
            form.WorkflowItems = await this._database
                                           .Table<WorkflowItemModel>()
                                           .Where(w => w.WorkflowID == formID)
                                           .OrderBy(o => o.Order)
                                           .ToListAsync();

            // Documents have no form column of their own; they are reached through the
            // FormDocument link rows for this form.
            form.Documents = await this._database
                                        .QueryAsync<DocumentModel>("SELECT d.* FROM DocumentModel AS d " +
                                                                   "INNER JOIN FormDocument AS fd " +
                                                                       "ON fd.DocumentID = d.DocumentID WHERE fd.FormID = ?", formID );

            return form;
        }

        /// <summary>
        ///     Insert a group of FormEntities
        /// </summary>
        /// <param name="forms"></param>
        /// <returns></returns>
        public async Task AddAllAsync(IEnumerable<FormEntity> forms)
        {
            // The synchronous connection calls below block, so they run on a thread-pool thread
            // and the caller only awaits the finished work.
            await Task.Run(() =>
            {
                // BeginTransaction, every InsertAll, Commit and Rollback all use this one
                // connection object, so the whole batch shares one transaction.
                var connection = this._database.GetConnection();

                // Wrap the data upload operation in a transaction.
                try
                {
                    // Tables are filled parent first: forms, groups, group options, questions,
                    // question options, events, conditions, observations, workflow items,
                    // documents and links.
                    connection.BeginTransaction();

                    // Each child keeps the parent keys it already carries. Unlike
                    // InsertOrReplaceAsync, nothing here copies FormID down to groups or
                    // questions.
                    connection.InsertAll(forms, true);
                    // The true argument asks each InsertAll to run in its own transaction, which
                    // here sits inside the outer one opened above.
                    connection.InsertAll(forms.SelectMany(s => s.Groups), true);

                    // Group Options
                    connection.InsertAll(forms.SelectMany(s => s.Groups).SelectMany(s => s.Options, (g, o) => new GroupOptionModel() { GroupID = g.FormGroupID, Key = o.Key, Value = o.Value }), true);

                    // Question
                    connection.InsertAll(forms.SelectMany(s => s.Groups).SelectMany(s => s.Questions), true);

                    // Question Options
                    connection.InsertAll(forms.SelectMany(s => s.Groups).SelectMany(s => s.Questions)
                                                               .SelectMany(s => s.Options,
                                                                           (q, o) => new QuestionOptionModel() { QuestionID = q.FormQuestionID, Key = o.Key, Value = o.Value }), true);

                    // Events
                    connection.InsertAll(forms.SelectMany(s => s.Groups).SelectMany(s => s.Questions).SelectMany(s => s.Events), true);

                    // Conditions
                    connection.InsertAll(forms.SelectMany(s => s.Groups).SelectMany(s => s.Questions).SelectMany(s => s.Events)
                                                                        .SelectMany(s => s.Conditions), true);

                    // Observations
                    connection.InsertAll(forms.SelectMany(s => s.Groups).SelectMany(s => s.Questions).SelectMany(s => s.Events)
                                                                        .SelectMany(s => s.Conditions).SelectMany(s => s.Observations), true);

                    // Workflow Items
                    connection.InsertAll(forms.SelectMany(s => s.WorkflowItems), true);

                    // Document
                    connection.InsertAll(forms.SelectMany(s => s.Documents), true);

                    // FormDocument : Assumption, documents should not be tied to multiple forms for function at this time.
                    connection.InsertAll(forms.SelectMany(s => s.Documents.Select(d => new FormDocument() { FormID = s.FormID, DocumentID = d.DocumentID })), true);

                    // Commit is reached only after every InsertAll has succeeded; any exception
                    // skips it and goes to the rollback below.
                    connection.Commit();
                }
                catch (Exception)
                {
                    // After a rollback nothing from this batch is stored, and the failure is
                    // rethrown so the caller is told.
                    connection.Rollback();
                    throw;
                }
            });
        }

        /// <summary>
        ///     HACK: This is a cascade insert. Insert or Replace All is not reliable for a 1 to *
        ///     null primary keys are ignored and cast to 0 thereby not inserting correctly when a primary key is missing.
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public async Task InsertOrReplaceAsync(FormEntity form)
        {
            try
            {
                // The transaction opened here is either committed after all writes or rolled back
                // in the catch block.
                this._database.GetConnection().BeginTransaction();

                // The form row is written first so its FormID can be copied onto the groups and
                // questions below.
                await this._database.InsertOrReplaceAsync(form);

                foreach (GroupModel group in form.Groups)
                {
                    // The group is pointed at this form before it is stored, so a group's own
                    // FormID value is overwritten.
                    group.FormID = form.FormID;
                    await this._database.InsertOrReplaceAsync(group);

                    // Option rows are deleted and then re-inserted from the dictionary. Keys
                    // dropped from Options therefore disappear from storage, and an empty
                    // dictionary leaves no option rows for the group.
                    await this._database.ExecuteAsync("DELETE FROM GroupOptionModel WHERE GroupID = ?", group.FormGroupID);

                    foreach (KeyValuePair<string, string> option in group.Options)
                    {
                        // Each dictionary entry becomes one row; a group with 2 options gets 2
                        // GroupOptionModel rows carrying its FormGroupID.
                        await this._database.InsertOrReplaceAsync(new GroupOptionModel() { GroupID = group.FormGroupID, Key = option.Key, Value = option.Value });
                    }

                    foreach (QuestionModel question in group.Questions)
                    {
                        // Questions get the form's ID the same way groups do, before they are
                        // upserted.
                        question.FormID = form.FormID;
                        await this._database.InsertOrReplaceAsync(question);

                        // Question options follow the same delete-then-insert pattern as group
                        // options, keyed by FormQuestionID.
                        await this._database.ExecuteAsync("DELETE FROM QuestionOptionModel WHERE QuestionID = ?", question.FormQuestionID);

                        foreach (KeyValuePair<string, string> option in question.Options)
                        {
                            await this._database.InsertOrReplaceAsync(new QuestionOptionModel() { QuestionID = question.FormQuestionID, Key = option.Key, Value = option.Value });
                        }

                        foreach (EventModel ev in question.Events)
                        {
                            // Events, conditions and observations are written as they are. Their
                            // parent IDs are not set here, so the objects must already hold them.
                            await this._database.InsertOrReplaceAsync(ev);

                            foreach (ConditionModel condition in ev.Conditions)
                            {
                                await this._database.InsertOrReplaceAsync(condition);

                                foreach (ObservationModel observation in condition.Observations)
                                {
                                    await this._database.InsertOrReplaceAsync(observation);
                                }
                            }
                        }
                    }
                }

                // Workflows and Documents
                foreach (WorkflowItemModel workflow in form.WorkflowItems)
                {
                    // Workflow items are upserted as given, and no stored items for this form are
                    // removed first.
                    await this._database.InsertOrReplaceAsync(workflow);
                }

                // Remove Existing Documents
                List<DocumentModel> existingDocuments = await this._database.QueryAsync<DocumentModel>("SELECT d.DocumentID FROM DocumentModel d " +
                                                                                                    "INNER JOIN FormDocument fd " +
                                                                                                        "ON fd.DocumentID = d.DocumentID " +
                                                                                                    "WHERE fd.FormID = ?", form.FormID);

                // Documents are replaced rather than merged: the link rows and the linked document
                // rows are both deleted before the new set is inserted.
                if (existingDocuments.Any())
                {
                    await this._database.ExecuteAsync("DELETE FROM FormDocument WHERE FormID = ?", form.FormID);

                    // Builds one placeholder per existing document, so 3 documents give "?,?,?".
                    // The Any check matters because Aggregate on an empty sequence throws.
                    string deleteCommand = existingDocuments.Select(s => "?")
                                                            .Aggregate((a, b) => a + "," + b);

                    // The document IDs are passed as an object array so that each one binds to its
                    // own placeholder in the IN list.
                    await this._database.ExecuteAsync($"DELETE FROM DocumentModel WHERE DocumentID IN ({deleteCommand})",
                                                      existingDocuments.Select(s => (object)s.DocumentID).ToArray());
                }

                // When Documents is null, the form ends up with no documents, because the old ones
                // were already deleted above.
                if (form.Documents != null)
                {
                    await this._database.InsertAllAsync(form.Documents, true);
                    // A FormDocument row is written for each document to link it to this form,
                    // mirroring the links AddAllAsync creates.
                    await this._database.InsertAllAsync(form.Documents.Select(d => new FormDocument() { FormID = form.FormID, DocumentID = d.DocumentID }), true);
                }

                // Commit after all inserts successful
                this._database.GetConnection().Commit();
            }
            catch (Exception)
            {
                // Undoes every write made since BeginTransaction, including the deletes of options
                // and documents.
                this._database.GetConnection().Rollback();
                // Rethrown after the rollback, so callers see the failure, as in AddAllAsync.
                throw;
            }
        }

        /// <summary>
        ///     Flag Identifying if forms exist of any kind
        /// </summary>
        /// <returns></returns>
        public async Task<bool> HasFormsAsync()
        {
            // Counts every FormEntity row, active or not.
            int count = await this._database.Table<FormEntity>().CountAsync();

            return count > 0;
        }

        /// <summary>
        ///     Flag Identifying if a form belongs to a workflow
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsWorkflowAsync(int formID)
        {
            // True when at least one workflow item uses this form's ID as its WorkflowID.
            int formCount = await this._database.Table<WorkflowItemModel>().CountAsync(c => c.WorkflowID == formID);

            return formCount > 0;
        }

        /// <summary>
        ///     Count all forms
        /// </summary>
        /// <returns></returns>
        public async Task<int> Count()
        {
            return await this._database.Table<FormEntity>().CountAsync();
        }

        /// <summary>
        ///     Retrieve an overview of forms by identifier and title
        /// </summary>
        /// <returns></returns>
        public async Task<List<FormOverviewModel>> GetOverviewAsync()
        {
            // Only active forms are listed; the FormID and Title columns map by name onto the
            // overview model.
            return await this._database.QueryAsync<FormOverviewModel>("SELECT FormID, Title FROM FormEntity WHERE IsActive = 1");
        }

        // open submissions are not the entire set just local submissions waiting for user to complete form (1,2,3,4)
        // User could start form sequence then abandon before all other forms are complete. The user could have multiple
        // of the same form also open. (open workflows)
        public async Task<List<WorkflowItemOverviewModel>> GetWorkflowAsync(int formID, Guid? workflowSubmissionID)
        {
            // For each workflow item of the workflow, two left-joined subqueries count submissions
            // per WorkflowID and FormID, both limited to one workflow submission. opens counts
            // only rows with Complete = 0, and subs counts all of them. OpenSubmissions becomes 0
            // when opens has no matching row, because NULL > 0 is not true, but SubmissionCount
            // stays NULL in that case. Example: two entries for form 5, one of them incomplete,
            // give OpenSubmissions 1 and SubmissionCount 2. nameof keeps the table and column
            // names in step with the classes.
            string query = $@"

                SELECT
                        wi.*,
                        CASE WHEN opens.Cnt > 0 THEN 1 ELSE 0 END AS OpenSubmissions,
                        subs.Cnt AS SubmissionCount
                FROM
                    {nameof(WorkflowItemModel)} wi
                LEFT JOIN
                (
                    SELECT 
        
                        ws.{nameof(WorkflowSubmissionModel.WorkflowID)},
                        s.{nameof(SubmissionModel.FormID)},
                        COUNT(1) AS Cnt 
                    FROM 
                         {nameof(WorkflowSubmissionModel)} ws
                    INNER JOIN
                        {nameof(WorkflowSubmissionItemModel)} wsi
                        ON wsi.{nameof(WorkflowSubmissionItemModel.WorkflowSubmissionID)} = ws.{nameof(WorkflowSubmissionModel.WorkflowSubmissionID)}
                    INNER JOIN
                        {nameof(SubmissionModel)} s
                        ON s.{nameof(SubmissionModel.SubmissionID)} = wsi.{nameof(WorkflowSubmissionItemModel.SubmissionID)}
                    WHERE
                        ws.{nameof(WorkflowSubmissionModel.WorkflowSubmissionID)} = ?
                        AND s.{nameof(SubmissionModel.Complete)} = 0 
                    GROUP BY
                        ws.{nameof(WorkflowSubmissionModel.WorkflowID)},
                        s.{nameof(SubmissionModel.FormID)}
                ) AS opens
                ON opens.{nameof(WorkflowItemModel.WorkflowID)} = wi.{nameof(WorkflowItemModel.WorkflowID)}
                AND opens.{nameof(SubmissionModel.FormID)} = wi.{nameof(WorkflowItemModel.FormID)}
                LEFT JOIN
                (
                    SELECT 
        
                        ws.{nameof(WorkflowSubmissionModel.WorkflowID)},
                        s.{nameof(SubmissionModel.FormID)},
                        COUNT(1) AS Cnt 
                    FROM 
                         {nameof(WorkflowSubmissionModel)} ws
                    INNER JOIN
                        {nameof(WorkflowSubmissionItemModel)} wsi
                        ON wsi.{nameof(WorkflowSubmissionItemModel.WorkflowSubmissionID)} = ws.{nameof(WorkflowSubmissionModel.WorkflowSubmissionID)}
                    INNER JOIN
                        {nameof(SubmissionModel)} s
                        ON s.{nameof(SubmissionModel.SubmissionID)} = wsi.{nameof(WorkflowSubmissionItemModel.SubmissionID)}
                    WHERE
                        ws.{nameof(WorkflowSubmissionModel.WorkflowSubmissionID)} = ? 
                    GROUP BY
                        ws.{nameof(WorkflowSubmissionModel.WorkflowID)}, 
                        s.{nameof(SubmissionModel.FormID)}
                ) AS subs
                ON subs.{nameof(WorkflowItemModel.WorkflowID)} = wi.{nameof(WorkflowItemModel.WorkflowID)}
                AND subs.{nameof(SubmissionModel.FormID)} = wi.{nameof(WorkflowItemModel.FormID)}
                WHERE
                    wi.{nameof(WorkflowItemModel.WorkflowID)} = ?

            ";

            // The guid is bound as its text form, and a null ID is passed as an empty string
            // rather than as SQL NULL.
            string submissionID = workflowSubmissionID?.ToString() ?? string.Empty;

            // The parameters are bound in order: the submission ID for the opens and subs
            // subqueries, then formID for the outer WorkflowID filter.
            return await this._database.QueryAsync<WorkflowItemOverviewModel>(query, submissionID, submissionID, formID);
        }
    }
}
