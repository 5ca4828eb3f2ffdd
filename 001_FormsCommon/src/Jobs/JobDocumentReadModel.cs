/*
 * Plain record of a schedule ID, a document GUID and the time it was read.
 */
using System;

namespace Forms.Common.Jobs
{
    public class JobDocumentReadModel
    {
        public int ScheduleID { get; set; }
        public Guid JobDocumentID { get; set; }
        public DateTime ReadOn { get; set; }
    }
}
