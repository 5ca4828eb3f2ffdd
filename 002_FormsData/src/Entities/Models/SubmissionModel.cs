/*
 * Represents a stored form submission and can delete it along with its media files.
 * DeleteSubmission removes the database row through the shared DatabaseManager first and then
 * deletes the media. DeleteMedia finds the files from the in-memory Questions list, not from the
 * database. Questions must therefore be filled before deletion, or no files are removed. Each file
 * is deleted through the IFileHelper that DependencyService supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Forms.Data.Entities.Models
{
    public class SubmissionModel
    {
        [SQLite.AutoIncrement, SQLite.PrimaryKey]
        public Guid SubmissionID { get; set; }
        public int NavigationID { get; set; }
        public int FormID { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int UpdatedBy { get; set; }
        public bool Complete { get; set; }
        public decimal CompletedLongitude { get; set; }
        public decimal CompletedLatitude { get; set; }
        public DateTime? SyncDate { get; set; }

        public decimal Longitude { get; set; }
        public decimal Latitude { get; set; }

        /// <summary>
        /// Questions is not a column, so loading a submission row leaves it as the empty list from
        /// the constructor until it is filled separately.
        /// </summary>
        [SQLite.Ignore]
        public List<SubmissionQuestionModel> Questions { get; set; }

        public SubmissionModel()
        {
            Questions = new List<SubmissionQuestionModel>();
        }

        /// <summary>
        /// Delete the submission and any associated media.
        /// </summary>
        /// <returns></returns>
        public async Task DeleteSubmission()
        {
            // The row goes first, so if this call throws, no media files are touched.
            await DatabaseManager.Database.Submissions.DeleteSubmissionAsync(SubmissionID);

            DeleteMedia();
        }

        /// <summary>
        /// Delete media linked to the submission.
        /// </summary>
        private void DeleteMedia()
        {
            // Find all questions with stored media.
            var mediaQuestions = Questions.Where(w => !string.IsNullOrWhiteSpace(w.Value) && (w.QuestionType.Equals("image") || w.QuestionType.Equals("signature")))
                                            .Select(s => new { s.SubmissionID, s.QuestionID, s.QuestionType, s.Value });

            // Get the file helper.
            var fileHelper = DependencyService.Get<IFileHelper>();

            // Loop selected questions.
            foreach (var question in mediaQuestions)
            {
                // Get files, split multiple files.
                var files = question.Value.Split(',');

                // Loop files.
                foreach (var file in files)
                {
                    // Each file has its own try, so one failed delete does not stop the rest. For
                    // example, the value "a.jpg,b.jpg" gives two separate delete calls.
                    try
                    {
                        fileHelper.DeleteFile(file);
                    }
                    catch (Exception e)
                    {
                       // The log write is started on a background task and not awaited, so
                       // DeleteMedia returns without waiting for it.
                       Task.Run(async () => await Log.ErrorAsync("Failed to delete file.", e));
                    }
                }
            }
           
        }

    }
}
