using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Forms.Common.Jobs;
using Forms.Data.Entities.Models;
using SQLite;

namespace Forms.Data.Entities
{
    /// <summary>
    /// Data access for downloaded jobs (JobEntity with its details, schedules and documents), the
    /// local job records that track a schedule's states, linked workflow runs and read documents,
    /// and the user's saved job list filters.
    /// </summary>
    public class JobData
    {
        private readonly SQLiteAsyncConnection _database;
        private readonly SettingsData _settings;

        public JobData(SQLiteAsyncConnection database)
        {
            _database = database;
            _settings = new SettingsData(database);
        }

        #region Jobs

        /// <summary>
        /// Stores a downloaded job. Details and documents have no key, so the job's rows are
        /// replaced; schedules are replaced by ScheduleID.
        /// </summary>
        public async Task InsertOrReplaceAsync(JobEntity job)
        {
            await _database.RunInTransactionAsync(conn =>
            {
                conn.InsertOrReplace(job);
                conn.Execute("DELETE FROM JobInfoModel WHERE JobID = ?", job.JobID);
                conn.Execute("DELETE FROM JobDocumentModel WHERE JobID = ?", job.JobID);
                conn.InsertAll(job.Details ?? new List<JobInfoModel>());
                conn.InsertAll(job.Documents ?? new List<JobDocumentModel>());

                foreach (var schedule in job.Schedules ?? new List<ScheduleModel>())
                {
                    conn.InsertOrReplace(schedule);
                }
            });
        }

        /// <summary>
        /// Returns the job with its details, schedules and documents, or null when it is not
        /// stored.
        /// </summary>
        public async Task<JobEntity> GetAsync(int jobID)
        {
            var job = await _database.FindAsync<JobEntity>(jobID);

            if (job != null)
            {
                job.Details = await _database.Table<JobInfoModel>().Where(w => w.JobID == jobID).OrderBy(o => o.ID).ToListAsync();
                job.Schedules = await _database.Table<ScheduleModel>().Where(w => w.JobID == jobID).ToListAsync();
                job.Documents = await _database.Table<JobDocumentModel>().Where(w => w.JobID == jobID).ToListAsync();
            }

            return job;
        }

        public async Task<JobEntity> GetForScheduleAsync(int scheduleID)
        {
            var schedule = await _database.FindAsync<ScheduleModel>(scheduleID);

            return schedule == null ? null : await GetAsync(schedule.JobID);
        }

        public async Task DeleteAsync(int jobID)
        {
            await _database.RunInTransactionAsync(conn =>
            {
                conn.Execute("DELETE FROM JobDocumentReadModel WHERE ScheduleID IN (SELECT ScheduleID FROM ScheduleModel WHERE JobID = ?)", jobID);
                conn.Execute("DELETE FROM JobSubmissionStateModel WHERE JobID = ?", jobID);
                conn.Execute("DELETE FROM JobSubmissionModel WHERE JobID = ?", jobID);
                conn.Execute("DELETE FROM JobRecordEntity WHERE JobID = ?", jobID);
                conn.Execute("DELETE FROM JobDocumentModel WHERE JobID = ?", jobID);
                conn.Execute("DELETE FROM ScheduleModel WHERE JobID = ?", jobID);
                conn.Execute("DELETE FROM JobInfoModel WHERE JobID = ?", jobID);
                conn.Execute("DELETE FROM JobEntity WHERE JobID = ?", jobID);
            });
        }

        /// <summary>
        /// A cancelled schedule stays stored, marked inactive, so it shows as removed.
        /// </summary>
        public async Task CancelScheduleAsync(int scheduleID)
        {
            await _database.ExecuteAsync("UPDATE ScheduleModel SET Active = 0 WHERE ScheduleID = ?", scheduleID);
        }

        /// <summary>
        /// Jobs whose every schedule ended before the cutoff: midnight today less the
        /// deleteJobsAfterDays setting, or now when there is no setting.
        /// </summary>
        public async Task<List<JobEntity>> GetJobsReadyForDeletionAsync()
        {
            var deleteBefore = DateTime.Now;
            var s = await _settings.Get(Settings.DeleteJobsAfterDays);

            if (s != null)
            {
                deleteBefore = DateTime.Today.AddDays(int.Parse(s.Value) * -1);
            }

            return await _database.QueryAsync<JobEntity>(@"
                SELECT
                    j.*
                FROM
                    JobEntity j
                WHERE
                    NOT EXISTS (SELECT 1 FROM ScheduleModel s WHERE s.JobID = j.JobID AND s.End >= ?)", deleteBefore);
        }

        public async Task<int> GetJobCountForAsync(int userID)
        {
            return await _database.ExecuteScalarAsync<int>(@"
                SELECT COUNT(1)
                FROM
                    ScheduleModel s
                INNER JOIN
                    JobEntity j
                    ON j.JobID = s.JobID
                WHERE
                    s.UserID = ?", userID);
        }

        /// <summary>
        /// One row per schedule of the user, with the job's details. A schedule without a state is
        /// pending, and a pending one whose start has passed is late. The search matches the job
        /// number, title or a detail value; each saved filter must match a detail of its header.
        /// </summary>
        public async Task<List<JobOverviewModel>> GetJobsForAsync(int userID, string search)
        {
            var rows = await _database.QueryAsync<JobOverviewRaw>(@"
                SELECT
                    j.JobID,
                    j.FormID,
                    f.Title,
                    f.Colour,
                    s.ScheduleID,
                    s.Start AS StartDate,
                    s.Active,
                    IFNULL((SELECT st.State FROM JobSubmissionStateModel st WHERE st.ScheduleID = s.ScheduleID ORDER BY st.Date DESC LIMIT 1), ?) AS State,
                    i.ID AS JobInfoID,
                    i.Name AS JobInfoName,
                    i.Value AS JobInfoValue
                FROM
                    ScheduleModel s
                INNER JOIN
                    JobEntity j
                    ON j.JobID = s.JobID
                LEFT JOIN
                    FormEntity f
                    ON f.FormID = j.FormID
                LEFT JOIN
                    JobInfoModel i
                    ON i.JobID = j.JobID
                WHERE
                    s.UserID = ?
                ORDER BY
                    i.ID", (int)JobStates.Pending, userID);

            var jobs = rows.GroupBy(g => g.ScheduleID).Select(g =>
            {
                var first = g.First();

                return new JobOverviewModel
                {
                    JobID = first.JobID,
                    FormID = first.FormID,
                    Title = first.Title,
                    Colour = first.Colour,
                    ScheduleID = first.ScheduleID,
                    StartDate = first.StartDate,
                    Active = first.Active,
                    State = first.State == JobStates.Pending && first.StartDate < DateTime.Now ? JobStates.Late : first.State,
                    Details = g.Where(w => w.JobInfoName != null).Select(s => new JobInfoOverview { JobID = s.JobID, ID = s.JobInfoID, Name = s.JobInfoName, Value = s.JobInfoValue }).ToList()
                };
            });

            if (!string.IsNullOrWhiteSpace(search))
            {
                jobs = jobs.Where(w => Matches(w.JobID.ToString(), "Contains", search)
                    || Matches(w.Title, "Contains", search)
                    || w.Details.Any(d => Matches(d.Value, "Contains", search)));
            }

            foreach (var filter in await GetFiltersForAsync(userID))
            {
                jobs = jobs.Where(w => w.Details.Any(d => d.Name == filter.Header && Matches(d.Value, filter.Predicate, filter.Filter)));
            }

            return jobs.ToList();
        }

        private static bool Matches(string value, string predicate, string text)
        {
            if (value == null)
                return false;

            switch (predicate)
            {
                case "Starts":
                    return value.StartsWith(text, StringComparison.OrdinalIgnoreCase);
                case "Ends":
                    return value.EndsWith(text, StringComparison.OrdinalIgnoreCase);
                default:
                    return value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        #endregion

        #region Documents

        /// <summary>
        /// The schedule's job documents, with ReadOn set where the document was read within the
        /// schedule.
        /// </summary>
        public async Task<List<JobDocumentOVModel>> GetDocumentsForScheduleAsync(int scheduleID)
        {
            return await _database.QueryAsync<JobDocumentOVModel>(@"
                SELECT
                    d.JobID,
                    d.DocumentID,
                    d.Description,
                    d.FileName,
                    d.Type,
                    d.ReadRequired,
                    r.ReadOn
                FROM
                    JobDocumentModel d
                INNER JOIN
                    ScheduleModel s
                    ON s.JobID = d.JobID
                LEFT JOIN
                    JobDocumentReadModel r
                    ON r.JobDocumentID = d.DocumentID
                    AND r.ScheduleID = s.ScheduleID
                WHERE
                    s.ScheduleID = ?", scheduleID);
        }

        /// <summary>
        /// True when a document that must be read has not been read within the schedule.
        /// </summary>
        public async Task<bool> DocumentsNotReadAsync(int jobID, int scheduleID)
        {
            return await _database.ExecuteScalarAsync<int>(@"
                SELECT COUNT(1)
                FROM
                    JobDocumentModel d
                WHERE
                    d.JobID = ?
                AND d.ReadRequired = 1
                AND NOT EXISTS (SELECT 1 FROM JobDocumentReadModel r WHERE r.ScheduleID = ? AND r.JobDocumentID = d.DocumentID)", jobID, scheduleID) > 0;
        }

        /// <summary>
        /// Marks the schedule's job document with this file name as read now, unless it was read
        /// before.
        /// </summary>
        public async Task ReadDocumentAsync(int scheduleID, string fileName)
        {
            var docs = await GetDocumentsForScheduleAsync(scheduleID);

            foreach (var doc in docs.Where(w => w.FileName == fileName && w.ReadOn == null))
            {
                await _database.InsertAsync(new JobDocumentReadModel { ScheduleID = scheduleID, JobDocumentID = doc.DocumentID, ReadOn = DateTime.Now });
            }
        }

        #endregion

        #region Records

        /// <summary>
        /// Returns the schedule's record with its states, submissions and read documents, or null
        /// when there is none.
        /// </summary>
        public async Task<JobRecordEntity> GetRecordAsync(int scheduleID)
        {
            var record = await _database.FindAsync<JobRecordEntity>(scheduleID);

            if (record != null)
            {
                await LoadRecordAsync(record);
            }

            return record;
        }

        /// <summary>
        /// Records that are not complete, loaded in full to be sent.
        /// </summary>
        public async Task<List<JobRecordEntity>> GetRecordsForSyncAsync()
        {
            var records = await _database.Table<JobRecordEntity>().ToListAsync();

            foreach (var record in records)
            {
                await LoadRecordAsync(record);
            }

            return records.Where(w => w.CurrentState != JobStates.Complete).ToList();
        }

        private async Task LoadRecordAsync(JobRecordEntity record)
        {
            record.States = await _database.Table<JobSubmissionStateModel>().Where(w => w.ScheduleID == record.ScheduleID).ToListAsync();
            record.Submissions = await _database.Table<JobSubmissionModel>().Where(w => w.ScheduleID == record.ScheduleID).ToListAsync();
            record.DocumentsRead = await _database.Table<JobDocumentReadModel>().Where(w => w.ScheduleID == record.ScheduleID).ToListAsync();
        }

        public async Task<JobStates> GetJobState(int scheduleID)
        {
            var state = await _database.Table<JobSubmissionStateModel>().Where(w => w.ScheduleID == scheduleID).OrderByDescending(o => o.Date).FirstOrDefaultAsync();

            return state == null ? JobStates.Pending : (JobStates)state.State;
        }

        /// <summary>
        /// Saves the record row and rewrites its states and submission links. Read documents are
        /// written by ReadDocumentAsync and left as they are.
        /// </summary>
        public async Task InsertOrReplaceRecordAsync(JobRecordEntity record)
        {
            await _database.RunInTransactionAsync(conn =>
            {
                conn.InsertOrReplace(record);
                conn.Execute("DELETE FROM JobSubmissionStateModel WHERE ScheduleID = ?", record.ScheduleID);
                conn.Execute("DELETE FROM JobSubmissionModel WHERE ScheduleID = ?", record.ScheduleID);
                conn.InsertAll(record.States);
                conn.InsertAll(record.Submissions);
            });
        }

        public async Task DeleteRecordForScheduleAsync(int scheduleID)
        {
            await _database.RunInTransactionAsync(conn =>
            {
                conn.Execute("DELETE FROM JobSubmissionStateModel WHERE ScheduleID = ?", scheduleID);
                conn.Execute("DELETE FROM JobSubmissionModel WHERE ScheduleID = ?", scheduleID);
                conn.Execute("DELETE FROM JobRecordEntity WHERE ScheduleID = ?", scheduleID);
            });
        }

        /// <summary>
        /// True when the schedule's workflow run has submissions, all complete, with the required
        /// steps present.
        /// </summary>
        public async Task<bool> JobCanComplete(int scheduleID)
        {
            var record = await GetRecordAsync(scheduleID);

            if (record == null || !record.Submissions.Any())
                return false;

            var workflow = await WorkflowSubmissionModel.GetWorkflowSubmission(record.Submissions[0].SubmissionID);

            return workflow != null && await workflow.HasSubmissions() && await workflow.AllSubmissionsComplete() && await workflow.HasRequiredSubmissions();
        }

        #endregion

        #region Filters

        public async Task<List<JobDetailsHeaderModel>> GetAvailableJobDetailHeadersFor(int userID)
        {
            return await _database.QueryAsync<JobDetailsHeaderModel>(@"
                SELECT DISTINCT
                    i.Name AS Header
                FROM
                    JobInfoModel i
                INNER JOIN
                    ScheduleModel s
                    ON s.JobID = i.JobID
                WHERE
                    s.UserID = ?
                ORDER BY
                    i.Name", userID);
        }

        public async Task<List<JobFilterModel>> GetFiltersForAsync(int userID)
        {
            return await _database.Table<JobFilterModel>().Where(w => w.UserID == userID).ToListAsync();
        }

        public async Task<int> GetFilterCountForAsync(int userID)
        {
            return await _database.Table<JobFilterModel>().Where(w => w.UserID == userID).CountAsync();
        }

        /// <summary>
        /// A new filter has no JobFilterID yet and is given one on insert.
        /// </summary>
        public async Task InsertOrReplaceFilterAsync(JobFilterModel filter)
        {
            await _database.InsertOrReplaceAsync(filter);
        }

        public async Task DeleteFilterAsync(JobFilterModel filter)
        {
            await _database.DeleteAsync(filter);
        }

        #endregion
    }
}
