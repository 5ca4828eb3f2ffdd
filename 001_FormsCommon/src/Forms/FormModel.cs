/*
 * Form models: FormOverviewModel is a flat summary, and FormModel is the stored form. FormModel's
 * groups, workflow items and documents are excluded from the sqlite-net mapping and must be
 * attached after loading. FormDocument pairs a form ID with a document GUID.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace Forms.Common.Forms
{

    public class FormOverviewModel
    {
        public int FormID { get; set; }
        public string Title { get; set; }
        public bool Published { get; set; }
        public bool Scheduled { get; set; }
        public string Colour { get; set; }
    }

    public class FormModel
    {
        [PrimaryKey]
        public int FormID { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool Landscape { get; set; }
        public string Description { get; set; }
        public string Colour { get; set; }
        [Ignore]
        public List<GroupModel> Groups { get; set; }
        [Ignore]
        public List<WorkflowItemModel> WorkflowItems { get; set; }
        [Ignore]
        public List<DocumentModel> Documents { get; set; }        
        [Ignore]
        public bool IsWorkflow
        {
            get
            {
                // True only when the list is non-null and has at least one item, so the empty list
                // the constructor creates gives false.
                return WorkflowItems != null && WorkflowItems.Any();
            }
        }
        public bool CompleteInOrder { get; set; }
        public bool RequiresFirstForm { get; set; }
        public bool OpenFirstFormOnStart { get; set; }

        /// <summary>
        /// Starts every child list empty rather than null, so callers can add to or enumerate them
        /// right away. The setters can still replace a list with null.
        /// </summary>
        public FormModel()
        {
            Groups = new List<GroupModel>();
            WorkflowItems = new List<WorkflowItemModel>();
            Documents = new List<DocumentModel>();
        }
    }

    public class FormDocument {
        public int FormID { get; set; }
        public System.Guid DocumentID { get; set; }
    }
}
