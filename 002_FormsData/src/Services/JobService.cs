/*
 * Fetches jobs and schedule changes, and posts job progress and job records, all through
 * MobileHttp's authorized calls. The two "since" queries send only the date part of the given
 * time, in the invariant culture. A time late in a day therefore still asks for that whole day.
 */
using Forms.Common.Jobs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Forms.Data.Services
{
    public class JobService
    {
        public async Task<List<JobModel>> GetAsync()
        {
            return await MobileHttp.GetWithTokenAsync<List<JobModel>>("api/job");
        }
        public async Task<List<int>> GetCanceledSchedulesSinceAsync(DateTime from)
        {
            return await MobileHttp.GetWithTokenAsync<List<int>>(string.Format(CultureInfo.InvariantCulture, "api/job/jobscanceled?from={0:yyyy-MM-dd}", from));
        }

        public async Task<List<int>> GetCompletedSchedulesSinceAsync(DateTime from)
        {
            return await MobileHttp.GetWithTokenAsync<List<int>>(string.Format(CultureInfo.InvariantCulture, "api/job/completed?from={0:yyyy-MM-dd}", from));
        }

        /// <summary>
        /// All states are serialized into one JSON array and sent in a single request; a failing
        /// status throws from MobileHttp.
        /// </summary>
        public async Task UpdateJobStatesAsync(IEnumerable<JobSubmissionStateModel> states)
        {
            string json = JsonConvert.SerializeObject(states);

            await MobileHttp.PostJsonWithTokenAsync("api/job/progress", json);
        }

        public async Task SubmitJobRecordsAsync(IEnumerable<JobRecordModel> records)
        {
            string json = JsonConvert.SerializeObject(records);

            await MobileHttp.PostJsonWithTokenAsync("api/job/records", json);
        }
    }
}
