/*
 * Job record keyed by ScheduleID, so its table holds at most one row per schedule ID. States,
 * submissions and read documents are unmapped child lists whose items carry JobID and ScheduleID
 * fields.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Forms.Common.Jobs
{
    public class JobRecordModel
    {
        [PrimaryKey]
        public int ScheduleID { get; set; }
        public int JobID { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        [Ignore]
        public List<JobSubmissionStateModel> States { get; set; }
        [Ignore]
        public List<JobSubmissionModel> Submissions { get; set; }
        [Ignore]
        public List<JobDocumentReadModel> DocumentsRead { get; set; }

        /// <summary>
        /// Initializes all three lists as empty so callers can add to them immediately. Because
        /// they are unmapped, a record loaded through sqlite-net gets these empty lists from this
        /// constructor rather than stored data.
        /// </summary>
        public JobRecordModel()
        {
            Submissions = new List<JobSubmissionModel>();
            States = new List<JobSubmissionStateModel>();
            DocumentsRead = new List<JobDocumentReadModel>();
        }
    }

    public class JobSubmissionModel
    {
        public int JobID { get; set; }
        public int ScheduleID { get; set; }
        public Guid SubmissionID { get; set; }
    }

    public class JobSubmissionStateModel
    {
        public int JobID { get; set; }
        public int ScheduleID { get; set; }
        public int State { get; set; }
        public DateTime Date { get; set; }
    }
}
