/*
 * Describes one workflow step for display. It gives the step's form, its position, its required,
 * multi, display and open-submission flags, and how many submissions are linked.
 */
namespace Forms.Data.Entities.Models
{
    public class WorkflowItemOverviewModel
    {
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
        public bool OpenSubmissions { get; set; }
        public int SubmissionCount { get; set; }
    }
}
