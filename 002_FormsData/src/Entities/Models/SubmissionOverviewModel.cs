/*
 * Holds display models for submissions. SubmissionOverviewModel summarises one submission with its
 * title, status and a list of question and answer pairs to show. SubmissionQuestionModel stores
 * one answer row, linked by SubmissionID to its submission.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Forms.Data.Entities.Models
{
    public class SubmissionOverviewModel
    {
        public Guid SubmissionID { get; set; }
        public int NavigationID { get; set; }
        public int FormID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? SyncDate { get; set; }
        public bool Complete { get; set; }
        public bool IsWorkflow { get; set; }
        /// <summary>
        /// Each DisplayItem pairs a question's text with its answer and form type for the summary
        /// view.
        /// </summary>
        public List<DisplayItem> DisplayItems { get; set; }
        public String IconColor { get; set; }
    }

    public class DisplayItem
    {
        public int QuestionID { get; set; }
        public string Question { get; set; }
        public string Value { get; set; }
        public string FormTypeID { get; set; }
    }

    /// <summary>
    /// For image and signature questions, Value holds a comma-separated list of file paths.
    /// SubmissionModel reads that list to delete the files.
    /// </summary>
    public class SubmissionQuestionModel
    {
        /// <summary>
        /// The database assigns this row ID. QuestionID links the answer to its question.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public int QuestionID { get; set; }
        public Guid SubmissionID { get; set; }
        public string Option { get; set; }
        public string Value { get; set; }
        public String QuestionType { get; set; }
        public int GroupID { get; set; }
        public int Row { get; set; }

        /// <summary>
        /// OptionStates is not stored in the database and has to be filled in memory.
        /// </summary>
        [Ignore]
        public List<OptionStateModel> OptionStates { get; set; }
    }
}
