/*
 * Plain models for a submitted form: header data, start and completion coordinates, and a list of
 * AnswerModel values. None of these carry sqlite-net attributes.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Forms.Common.Forms
{
    public class SubmissionModel
    {
        public Guid FormSubmissionID { get; set; }
        public int FormID { get; set; }
        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public List<AnswerModel> Answers { get; set; }
        
        public decimal Longitude { get; set; }
        public decimal Latitude { get; set; }
        public DateTime CompletedDate { get; set; }
        public decimal CompletedLongitude { get; set; }
        public decimal CompletedLatitude { get; set; }

        /// <summary>
        /// Only Answers is initialized, to an empty list. CompletedDate is a non-nullable DateTime,
        /// so an unset value reads as DateTime.MinValue.
        /// </summary>
        public SubmissionModel()
        {
            Answers = new List<AnswerModel>();
        }
    }

    public class AnswerModel
    {
        public int FormQuestionID { get; set; }
        public string Value { get; set; }
        public int Row { get; set; }
    }
}
