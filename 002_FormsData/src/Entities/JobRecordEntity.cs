/*
 * Wraps the stored job record for one schedule and routes its loads, saves and deletes through
 * DatabaseManager.Database. The state history lives in States, and the newest-dated entry is the
 * current state. UpdateStateAsync adds an entry and sends the whole list to the job service. On
 * Complete it also removes the schedule's submission, and then it saves the record.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Forms.Common.Jobs;

namespace Forms.Data.Entities
{
    public class JobRecordEntity : JobRecordModel
    {
        public JobStates CurrentState {
            get
            {
                // The newest Date wins. For example, entries at 09:00 with state 1 and 10:00 with
                // state 2 yield state 2. The sort is stable, so on a tie the earlier entry in the
                // list wins.
                if(States.Any())
                    return (JobStates)States.OrderByDescending(o => o.Date).First().State;

                // A record with no states at all reads as Complete.
                return JobStates.Complete;
            }
        }

        public JobRecordEntity()
        {
        }

        /// <summary>
        /// States and Submissions are assigned by reference, so changes made through this entity
        /// also show in the source model.
        /// </summary>
        public JobRecordEntity(JobRecordModel model)
        {
            this.ScheduleID = model.ScheduleID;
            this.JobID = model.JobID;
            this.States = model.States;
            this.Submissions = model.Submissions;
            this.CreatedBy = model.CreatedBy;
            this.CreatedDate = model.CreatedDate;
        }

        /// <summary>
        /// Each linked workflow submission is deleted first, and then the record keyed by
        /// ScheduleID.
        /// </summary>
        public async Task DeleteAsync()
        {
            foreach (var s in Submissions)
            {
                var submission = await DatabaseManager.Database.Submissions.GetWorkflowSubmissionAsync(s.SubmissionID);
                await submission.DeleteAsync();
            }

            await DatabaseManager.Database.Jobs.DeleteRecordForScheduleAsync(ScheduleID);
        }

        public async Task SaveAsync()
        {
            await DatabaseManager.Database.Jobs.InsertOrReplaceRecordAsync(this);
        }

        public async Task<bool> CanComplete()
        {
            return await DatabaseManager.Database.Jobs.JobCanComplete(ScheduleID);
        }

        public static async Task<JobRecordEntity> GetAsync(int scheduleID)
        {
            return await DatabaseManager.Database.Jobs.GetRecordAsync(scheduleID);
        }

        public async Task UpdateStateAsync(JobStates state, DateTime? date = null)
        {
            // A null date falls back to local DateTime.Now, and the state is stored as its int
            // value.
            States.Add(new JobSubmissionStateModel { Date = date != null ? (DateTime)date : DateTime.Now, JobID = JobID, ScheduleID = ScheduleID, State = (int)state });
            await new Services.ServiceManager().Job.UpdateJobStatesAsync(States);

            if (state == JobStates.Complete)
            {
                //Jobs complete with either success or cancel, either way delete the submission...
                await DatabaseManager.Database.Submissions.DeleteSubmissionForScheduleAsync(ScheduleID);
            }

            // The save comes last so the stored record holds the new state entry.
            await SaveAsync();
        }

        public static async Task<JobStates> GetStateAsync(int scheduleID)
        {
            return await DatabaseManager.Database.Jobs.GetJobState(scheduleID);
        }
    }
}
