/*
 * Checks the job queries on Database.Jobs against a small data set. WithJobsAsync builds a fresh
 * database with form 30 and two jobs. Job 1 has a required document, one schedule for user 7
 * starting a day ago, and one for user 8 starting a day ahead. Job 2 has one schedule for user 7
 * starting a day ahead. The tests cover list state and lateness, search and saved filters,
 * required-document reads per schedule, and job records with their states, submissions and sync
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Forms.Common.Jobs;
using Forms.Data;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Xunit;

namespace Forms.Tests.Data
{
    public class JobDataTests
    {
        /// <summary>
        /// Static, so every database built during the run gives the plan document the same ID.
        /// </summary>
        static readonly Guid Plan = Guid.NewGuid();

        static async Task<Database> WithJobsAsync()
        {
            var db = DataFixture.NewDatabase();
            await db.DatabaseConnection.InsertAsync(new FormEntity { FormID = 30, Title = "Visit", Colour = "#112233" });

            JobEntity Job(int jobID, string customer, string address, params ScheduleModel[] schedules) => new JobEntity
            {
                JobID = jobID,
                FormID = 30,
                Details = new List<JobInfoModel>
                {
                    new JobInfoModel { ID = 3000, JobID = jobID, Name = "Customer", Value = customer },
                    new JobInfoModel { ID = 3001, JobID = jobID, Name = "Address", Value = address }
                },
                Schedules = schedules.ToList(),
                Documents = new List<JobDocumentModel>()
            };

            // Start times are relative to when the test runs: 101 started yesterday and 102 starts
            // tomorrow. Lateness therefore follows the clock rather than fixed dates.
            var first = Job(1, "Smith Ltd", "1 High Street",
                new ScheduleModel { ScheduleID = 101, JobID = 1, UserID = 7, Start = DateTime.Now.AddDays(-1), End = DateTime.Now.AddDays(-1).AddHours(2) },
                new ScheduleModel { ScheduleID = 102, JobID = 1, UserID = 8, Start = DateTime.Now.AddDays(1), End = DateTime.Now.AddDays(1).AddHours(2) });
            first.Documents.Add(new JobDocumentModel { JobID = 1, DocumentID = Plan, FileName = "plan.pdf", Description = "Plan", ReadRequired = true });
            await db.Jobs.InsertOrReplaceAsync(first);
            await db.Jobs.InsertOrReplaceAsync(Job(2, "Jones", "9 Low Road",
                new ScheduleModel { ScheduleID = 103, JobID = 2, UserID = 7, Start = DateTime.Now.AddDays(1), End = DateTime.Now.AddDays(1).AddHours(2) }));

            return db;
        }

        [Fact]
        public async Task ListShowsTheUsersSchedulesAndAPendingPastStartIsLate()
        {
            var db = await WithJobsAsync();

            // A null search applies no text filter. Only user 7's schedules, 101 and 103, come
            // back, because 102 belongs to user 8.
            var jobs = await db.Jobs.GetJobsForAsync(7, null);

            Assert.Equal(new[] { 101, 103 }, jobs.Select(s => s.ScheduleID).OrderBy(o => o));
            var past = jobs.Single(s => s.ScheduleID == 101);
            // Schedule 101 has no record yet and its start is in the past, so it reports Late.
            // Schedule 103 starts tomorrow and stays Pending.
            Assert.Equal(JobStates.Late, past.State);
            Assert.Equal("Visit", past.Title);
            // The title comes from form 30, and the details keep the order in which they were
            // listed.
            Assert.Equal(new[] { "Customer:Smith Ltd", "Address:1 High Street" }, past.Details.Select(s => $"{s.Name}:{s.Value}"));
            Assert.Equal(JobStates.Pending, jobs.Single(s => s.ScheduleID == 103).State);

            // A Started record replaces the Late state. A cancelled schedule is still listed but
            // inactive, so the count stays at 2.
            await db.Jobs.InsertOrReplaceRecordAsync(new JobRecordEntity { ScheduleID = 101, JobID = 1, States = { new JobSubmissionStateModel { JobID = 1, ScheduleID = 101, State = (int)JobStates.Started, Date = DateTime.Now } } });
            await db.Jobs.CancelScheduleAsync(103);

            jobs = await db.Jobs.GetJobsForAsync(7, null);
            Assert.Equal(JobStates.Started, jobs.Single(s => s.ScheduleID == 101).State);
            Assert.False(jobs.Single(s => s.ScheduleID == 103).Active);
            Assert.Equal(2, await db.Jobs.GetJobCountForAsync(7));
        }

        [Fact]
        public async Task SearchAndEverySavedFilterNarrowTheList()
        {
            var db = await WithJobsAsync();

            // "jones" matches job 2's customer while ignoring case. Headers come back
            // alphabetically, Address before Customer, not in insertion order.
            Assert.Equal(new[] { 103 }, (await db.Jobs.GetJobsForAsync(7, "jones")).Select(s => s.ScheduleID));
            Assert.Equal(new[] { "Address", "Customer" }, (await db.Jobs.GetAvailableJobDetailHeadersFor(7)).Select(s => s.Header));

            // Starts "smi" on Customer keeps only Smith Ltd's schedule 101.
            await db.Jobs.InsertOrReplaceFilterAsync(new JobFilterModel { UserID = 7, Header = "Customer", Predicate = "Starts", Filter = "smi" });
            Assert.Equal(new[] { 101 }, (await db.Jobs.GetJobsForAsync(7, null)).Select(s => s.ScheduleID));

            // Saved filters combine with AND. Ends "road" on Address matches only job 2, which the
            // first filter already removed, so nothing is left.
            await db.Jobs.InsertOrReplaceFilterAsync(new JobFilterModel { UserID = 7, Header = "Address", Predicate = "Ends", Filter = "road" });
            Assert.Empty(await db.Jobs.GetJobsForAsync(7, null));
            Assert.Equal(2, await db.Jobs.GetFilterCountForAsync(7));
            // Filters belong to one user, and user 8 has none.
            Assert.Equal(0, await db.Jobs.GetFilterCountForAsync(8));

            var filters = await db.Jobs.GetFiltersForAsync(7);
            // Each saved filter comes back with an ID. Deleting the loaded Address filter leaves
            // only the Customer filter in force.
            Assert.All(filters, f => Assert.NotNull(f.JobFilterID));
            await db.Jobs.DeleteFilterAsync(filters.Single(s => s.Header == "Address"));
            Assert.Equal(new[] { 101 }, (await db.Jobs.GetJobsForAsync(7, null)).Select(s => s.ScheduleID));
        }

        [Fact]
        public async Task RequiredDocumentsBlockUntilReadWithinTheSchedule()
        {
            var db = await WithJobsAsync();

            // The plan document is ReadRequired, so schedule 101 is blocked until it has been
            // read.
            Assert.True(await db.Jobs.DocumentsNotReadAsync(1, 101));

            // The read is recorded against schedule 101 by file name. Schedule 102 of the same job
            // stays blocked and has no ReadOn.
            await db.Jobs.ReadDocumentAsync(101, "plan.pdf");

            Assert.False(await db.Jobs.DocumentsNotReadAsync(1, 101));
            Assert.True(await db.Jobs.DocumentsNotReadAsync(1, 102));
            Assert.NotNull((await db.Jobs.GetDocumentsForScheduleAsync(101)).Single().ReadOn);
            Assert.Null((await db.Jobs.GetDocumentsForScheduleAsync(102)).Single().ReadOn);
        }

        [Fact]
        public async Task RecordsKeepTheirStatesAndOnlyUnfinishedOnesSync()
        {
            var db = await WithJobsAsync();
            var run = Guid.NewGuid();

            // Schedule 101 gets a Started state dated five minutes ago and one submission.
            // Schedule 103 below is marked Complete.
            var started = new JobRecordEntity { ScheduleID = 101, JobID = 1 };
            started.States.Add(new JobSubmissionStateModel { JobID = 1, ScheduleID = 101, State = (int)JobStates.Started, Date = DateTime.Now.AddMinutes(-5) });
            started.Submissions.Add(new JobSubmissionModel { JobID = 1, ScheduleID = 101, SubmissionID = run });
            await db.Jobs.InsertOrReplaceRecordAsync(started);

            var done = new JobRecordEntity { ScheduleID = 103, JobID = 2 };
            done.States.Add(new JobSubmissionStateModel { JobID = 2, ScheduleID = 103, State = (int)JobStates.Complete, Date = DateTime.Now });
            await db.Jobs.InsertOrReplaceRecordAsync(done);

            var record = await db.Jobs.GetRecordAsync(101);
            Assert.Equal(JobStates.Started, record.CurrentState);
            Assert.Equal(run, record.Submissions.Single().SubmissionID);
            Assert.Equal(JobStates.Complete, await db.Jobs.GetJobState(103));
            // Only the unfinished Started record is picked for sync; the Complete record on 103 is
            // left out.
            Assert.Equal(new[] { 101 }, (await db.Jobs.GetRecordsForSyncAsync()).Select(s => s.ScheduleID));

            // Once its record is deleted, schedule 101 reports Pending, not Late.
            await db.Jobs.DeleteRecordForScheduleAsync(101);
            Assert.Null(await db.Jobs.GetRecordAsync(101));
            Assert.Equal(JobStates.Pending, await db.Jobs.GetJobState(101));
        }
    }
}
