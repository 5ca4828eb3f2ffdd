/*
 * Carries a form's numeric ID and title for lists of forms.
 */
namespace Forms.Data.Entities.Models
{
    public class FormOverviewModel
    {
        public int FormID { get; set; }
        public string Title { get; set; }
    }
}
