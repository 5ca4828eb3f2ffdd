/*
 * WorkflowItemModel is a sqlite-net row keyed by WorkflowItemID, and FormModel.IsWorkflow is true
 * when a form has any of these attached.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Forms.Common.Forms
{
    public class WorkflowItemModel
    {
        [PrimaryKey]
        public int WorkflowItemID { get; set; }
        public int WorkflowID { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Color { get; set; }
        public int FormID { get; set; }
        public bool Required { get; set; }
        public bool Multi { get; set; }
        public bool Display { get; set; }
        public int Order { get; set; }
    }

    public class WorkflowSubmissionModel
    {
        public Guid WorkflowSubmissionID { get; set; }
        public int WorkflowID { get; set; }
        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedDate, so an unset value is null rather than DateTime.MinValue.
        /// SubmissionIDs has no initializer and starts null.
        /// </summary>
        public DateTime? Completed { get; set; }
        public List<Guid> SubmissionIDs { get; set; }
    }
}
