/*
 * Carries a single header string for a job's details view.
 */
namespace Forms.Data.Entities.Models
{
    public class JobDetailsHeaderModel
    {
        public string Header { get; set; }
    }
}
