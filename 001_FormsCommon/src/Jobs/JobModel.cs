/*
 * Job models: JobModel is a sqlite-net row keyed by JobID, and its documents, details and
 * schedules are unmapped and start null. ScheduleModel and the two document models describe
 * related rows, while JobProgress and Progress carry per-user state summaries.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Forms.Common.Jobs
{

    /// <summary>
    /// Values are explicit and not in declaration order, so store and compare the numbers.
    /// default(JobStates) is 0, which names no member.
    /// </summary>
    public enum JobStates
    {
        Pending = 4,
        Started = 1,
        Canceled = 2,
        Complete = 3,
        Late = 5
    }

    public class JobModel
    {
        [PrimaryKey]
        public int JobID { get; set; }
        public int FormID { get; set; }
        [Ignore]
        public List<JobDocumentModel> Documents { get; set; }
        [Ignore]
        public List<JobInfoModel> Details { get; set; }
        [Ignore]
        public List<ScheduleModel> Schedules { get; set; }

    }

    public class JobInfoModel
    {
        public int ID { get; set; }
        public int JobID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ScheduleModel
    {
        [PrimaryKey]
        public int ScheduleID { get; set; }
        public int JobID { get; set; }
        public int UserID { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// Defaults to true, so a schedule built without setting Active counts as active. It must
        /// be set to false explicitly.
        /// </summary>
        public bool Active { get; set; } = true;
    }

    public class JobDocumentModel
    {
        public int JobID { get; set; }
        public Guid DocumentID { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string Type { get; set; }
        public bool ReadRequired { get; set; }
        /// <summary>
        /// File bytes and read time are excluded from the sqlite-net mapping, so they are not
        /// stored with the row and must be set separately.
        /// </summary>
        [Ignore]
        public byte[] Data { get; set; }
        [Ignore]
        public DateTime? ReadOn { get; set; }

        [Ignore]
        public string StoredFileName
        {
            get
            {
                // Same naming as DocumentModel.StoredFileName: "a.txt" becomes
                // "a[<DocumentID>].txt".
                return string.Format("{0}[{1}]{2}", System.IO.Path.GetFileNameWithoutExtension(FileName), DocumentID, System.IO.Path.GetExtension(FileName));
            }
        }

    }

    public class JobDocumentOVModel
    {
        public int JobID { get; set; }
        public Guid DocumentID { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string Type { get; set; }
        public bool ReadRequired { get; set; }

        /// <summary>
        /// Unlike in JobDocumentModel, ReadOn here has no [Ignore], so it is one of the mapped
        /// columns.
        /// </summary>
        public DateTime? ReadOn { get; set; }

        [Ignore]
        public string StoredFileName
        {
            get
            {
                return string.Format("{0}[{1}]{2}", System.IO.Path.GetFileNameWithoutExtension(FileName), DocumentID, System.IO.Path.GetExtension(FileName));
            }
        }

    }

    public class JobProgress {
        public int JobID { get; set; }
        /// <summary>
        /// Starts null, while Progress starts as an empty list.
        /// </summary>
        public List<Guid> Submissions { get; set; }
        public List<Progress> Progress { get; set; } = new List<Progress>();
    }

    public class Progress
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string User { get; set; }
        public int StateID { get; set; }
        public string State { get; set; }
    }
}
