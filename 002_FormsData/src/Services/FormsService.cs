/*
 * Reads forms and submits them through MobileHttp's authorized calls, serializing submissions with
 * Json.NET before posting. Single and batch submissions go to the same endpoint, which receives a
 * JSON array either way.
 */
using Forms.Common.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Forms.Data.Services
{
    public class FormsService
    {
        public async Task<List<FormModel>> Get(DateTime syncDate)
        {
            // Only the date part is sent, in the invariant culture, so every time within one day
            // produces the same syncdate query.
            return await MobileHttp.GetWithTokenAsync<List<FormModel>>(string.Format(CultureInfo.InvariantCulture, "api/forms?syncdate={0:yyyy-MM-dd}", syncDate));
        }

        public async Task<FormModel> Get(int formID)
        {
            return await MobileHttp.GetWithTokenAsync<FormModel>(string.Format("api/forms/form?formID={0}", formID));
        }

        public async Task<List<FormOverviewModel>> Active()
        {
            return await MobileHttp.GetWithTokenAsync<List<FormOverviewModel>>("api/forms/active");
        }

        public async Task SubmitFormsAsync(IEnumerable<SubmissionModel> submissions)
        {
            string json = JsonConvert.SerializeObject(submissions);

            await MobileHttp.PostJsonWithTokenAsync("api/forms/submit", json);
        }

        public async Task SubmitSubmissionAsync(SubmissionModel submission)
        {
            string json = JsonConvert.SerializeObject(submission);

            // Wraps the single object in brackets so the endpoint receives the same array shape
            // that SubmitFormsAsync sends.
            await MobileHttp.PostJsonWithTokenAsync("api/forms/submit", "[" + json + "]");
        }

        public async Task SubmitWorkflowsAsync(IEnumerable<WorkflowSubmissionModel> submissions)
        {
            string json = JsonConvert.SerializeObject(submissions);

            await MobileHttp.PostJsonWithTokenAsync("api/forms/workflows", json ?? "");
        }
    }
}
