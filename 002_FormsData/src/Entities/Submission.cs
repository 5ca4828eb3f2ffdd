/*
 * Holds only the GUID that identifies a submission.
 */
using System;

namespace Forms.Data.Entities
{
    public class Submission
    {
        public Guid SubmissionID { get; set; }
    }
}
