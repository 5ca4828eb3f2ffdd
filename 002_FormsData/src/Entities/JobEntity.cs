/*
 * Copies a downloaded JobModel into an entity and exposes job operations as instance and static
 * calls. Each call forwards to the matching method on DatabaseManager.Database.Jobs. Instance
 * calls use this entity's JobID, and static calls take a schedule ID or, for the count, the
 * signed-in user's ID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Forms.Common.Jobs;

namespace Forms.Data.Entities
{
    public class JobEntity : JobModel
    {
        /// <summary>
        /// sqlite-net needs a parameterless constructor to build entities from rows, as FindAsync
        /// and QueryAsync do for JobEntity.
        /// </summary>
        public JobEntity()
        {
        }

        /// <summary>
        /// Copies the model's fields; Documents, Details and Schedules are assigned by reference,
        /// so the entity and model share those lists.
        /// </summary>
        public JobEntity(JobModel model)
        {
            JobID = model.JobID;
            FormID = model.FormID;
            Documents = model.Documents;
            Details = model.Details;
            Schedules = model.Schedules;
        }

        public async Task DeleteAsync()
        {
            await DatabaseManager.Database.Jobs.DeleteAsync(JobID);
        }

        public async Task<bool> DocumentsNotReadAsync(int scheduleID)
        {
            return await DatabaseManager.Database.Jobs.DocumentsNotReadAsync(JobID, scheduleID);
        }

        public static async Task CancelSchedule(int scheduleID)
        {
            await DatabaseManager.Database.Jobs.CancelScheduleAsync(scheduleID);
        }

        public static async Task<List<JobEntity>> GetJobsReadyForDeletionAsync()
        {
            return await DatabaseManager.Database.Jobs.GetJobsReadyForDeletionAsync();
        }

        public static async Task<int> GetJobCountForUserAsync()
        {
            // The user is read from Services.Identity.Current at call time, so the count follows
            // whoever is signed in when it is called.
            return await DatabaseManager.Database.Jobs.GetJobCountForAsync(Services.Identity.Current.UserID);
        }

        public static async Task<JobEntity> GetForScheduleAsync(int scheduleID)
        {
            return await DatabaseManager.Database.Jobs.GetForScheduleAsync(scheduleID);
        }

        public static async Task ReadDocumentAsync(int scheduleID, string fileName)
        {
            await DatabaseManager.Database.Jobs.ReadDocumentAsync(scheduleID, fileName);
        }
    }
}
