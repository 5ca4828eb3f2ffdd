/*
 * Synchronizes the device's local database with the server in one fixed pass. PushPullAsync first
 * pushes completed submissions with their images, then workflows and job records. It then replaces
 * settings and navigation, pulls forms, jobs and collections changed since the stored last sync
 * date, deletes old synced data, and finally saves the start time as the new last sync date.
 * Stages run strictly in sequence and any exception ends the pass, so the last sync date stays
 * unchanged and the next pass asks for the same window again. All stages share the static
 * DatabaseManager.Database and platform services resolved through DependencyService.
 */
using Forms.Common.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Forms.Common.Jobs;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Xamarin.Forms;
using SubmissionModel = Forms.Data.Entities.Models.SubmissionModel;

namespace Forms.Data.Services
{
    /// <summary>
    /// Performs the data synchronization.
    /// </summary>
    public class SyncManager
    {
        /// <summary>
        /// Supplies the server APIs for configuration, forms, jobs, collections and files.
        /// </summary>
        private ServiceManager _serviceManager;

        /// <summary>
        /// Store progress of sync.
        /// Min = 0, Max = 100
        /// </summary>
        public event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SyncManager(ServiceManager serviceManager)
        {
            _serviceManager = serviceManager;
        }

        /// <summary>
        /// Push all data for Forms, push all submissions, then pull all forms.
        /// </summary>
        public async Task PushPullAsync()
        {
            // Read once up front so that the forms, jobs and collections stages all query from the
            // same last sync date.
            var control = await DatabaseManager.Database.Control.Get();
            // The next sync asks from the moment this one began, so server changes made while it
            // runs are fetched again then.
            var started = DateTime.Now;

            // Progress is raised six times, at 0, 20, 40, 60, 80 and 100, each before its stage
            // starts. The value 100 therefore arrives before the cleanup stage and the control
            // update, not after them.
            this.Progress?.Invoke(this, new ProgressEventArgs { Progress = 0});
            await this.PushAllSubmissions();

            this.Progress?.Invoke(this, new ProgressEventArgs { Progress = 20 });
            await this.LoadNavigation();

            this.Progress?.Invoke(this, new ProgressEventArgs { Progress = 40 });
            await this.LoadFormsAsync(control.LastSyncDate);

            this.Progress?.Invoke(this, new ProgressEventArgs { Progress = 60 });
            await this.LoadJobs(control.LastSyncDate);

            this.Progress?.Invoke(this, new ProgressEventArgs { Progress = 80 });
            await this.LoadCollections(control.LastSyncDate);

            this.Progress?.Invoke(this, new ProgressEventArgs { Progress = 100 });
            await this.CleanSubsAndJobsAsync();

            // Only reached when every stage finished without throwing.
            control.LastSyncDate = started;
            await DatabaseManager.Database.Control.UpdateControl(control);
        }

        /// <summary>
        /// Load App Navigation from the server, validate them and store locally.
        /// </summary>
        private async Task LoadNavigation()
        {
            var sw = new Stopwatch();
            sw.Start();

            // Settings and navigation are replaced wholesale rather than incrementally: both
            // tables are emptied and refilled from this one response. If the request throws,
            // nothing has been deleted yet; if an insert throws, the table stays partly filled
            // until the next pass.
            var configuration = await _serviceManager.Configuration.Get();

            await DatabaseManager.Database.Settings.DeleteAll();
            foreach (var e in configuration.Settings)
            {
                await DatabaseManager.Database.Settings.InsertOrReplaceAsync(new SettingModel
                {
                    SettingID = e.Key,
                    Value = e.Value
                });
            }

            await DatabaseManager.Database.Navigation.DeleteAll();

            foreach (var e in configuration.NavigationItems)
            {
                await DatabaseManager.Database.Navigation.InsertOrReplaceAsync(e);
            }

            sw.Stop();
        }

        private async Task LoadCollections(DateTime lastSynced)
        {
            // Each collection is saved in its own transaction together with its items, so a
            // failure stops the loop while earlier collections stay saved.
            var collections = await _serviceManager.Collections.GetCollectionsAsync(lastSynced);

            foreach (var c in collections)
            {
                await DatabaseManager.Database.Collections.InsertOrUpdate(c);
            }
        }

        /// <summary>
        /// Load current Forms from the server, validate them and store locally.
        /// </summary>
        private async Task LoadFormsAsync(DateTime lastSynced)
        {
            var sw = new Stopwatch();
            sw.Start();

            var dm = DependencyService.Get<IDocumentManager>();
            var serverForms = await _serviceManager.Forms.Get(lastSynced);

            var forms = serverForms.Select(s => new FormEntity(s)).ToList();

            // An empty forms table takes the bulk AddAllAsync path; otherwise each form is
            // upserted separately.
            if (!await DatabaseManager.Database.Forms.HasFormsAsync())
            {
                await DatabaseManager.Database.Forms.AddAllAsync(forms);
            }
            else
                foreach (var e in forms)
                {
                    await DatabaseManager.Database.Forms.InsertOrReplaceAsync(e);
                }

            // Only the forms in this response have their documents touched. Their stored documents
            // are deleted and then rewritten from the documents that carry bytes, so a document
            // sent without bytes is left removed from the device.
            foreach (var form in forms)
            {
                dm.DeleteFormDocuments(form.FormID);

                foreach (var doc in form.Documents.Where(w => w.Document != null))
                {
                    DocumentManagerUtils.BuildFormFileName(doc.FileName, doc.Description);
                    dm.StoreFormDocument(form.FormID, doc.StoredFileName, doc.Document);
                }
            }
            sw.Stop();
        }

        /// <summary>
        /// Load current Jobs from the server, validate them and store locally.
        /// </summary>
        public async Task LoadJobs(DateTime lastSynced)
        {
            var dm = DependencyService.Get<IDocumentManager>();
            // The job list is fetched in full on every pass; only cancellations are limited to the
            // window since lastSynced.
            var serverJobs = await _serviceManager.Job.GetAsync();

            var jobs = serverJobs.Select(s => new Entities.JobEntity(s)).ToList();
            var canceledSchedules = await _serviceManager.Job.GetCanceledSchedulesSinceAsync(lastSynced);

            foreach (var job in jobs)
            {
                await DatabaseManager.Database.Jobs.InsertOrReplaceAsync(job);

                foreach (var doc in job.Documents)
                {
                    dm.StoreJobDocument(doc.JobID, doc.StoredFileName, doc.Data);
                }
            }

            // Cancellations are applied after all job upserts, so a canceled schedule is handled
            // after its job row has been rewritten.
            foreach (var scheduleID in canceledSchedules)
            {
                await JobEntity.CancelSchedule(scheduleID);
            }
        }

        #region Push Submissions

        private async Task PushAllSubmissions()
        {
            // Runs submissions, then workflows, then job records; the first stage that throws
            // stops the ones after it.
            await this.PushSubmissionsAsync();
            await this.PushWorkflowsAsync();
            await this.PushJobsAsync();
        }

        /// <summary>
        /// Push any complete form submissions to the server.
        /// </summary>
        private async Task PushSubmissionsAsync()
        {
            var complete = await DatabaseManager.Database.Submissions.GetCompleteSubmissionsAsync();

            // For each submission the order is images, then form data, then the local synced flag,
            // so a submission is marked only after both uploads succeed. The first failure ends
            // the loop: earlier submissions stay marked and later ones stay pending for the next
            // pass. UnauthorizedException passes through unchanged so callers can recognise it,
            // while anything else is wrapped with the submission ID.
            foreach (var s in complete)
            {
                try
                {
                    await this.PushImagesAsync(s);

                    // submit_form - form data
                    await _serviceManager.Forms.SubmitSubmissionAsync(new Common.Forms.SubmissionModel
                    {
                        FormSubmissionID = s.SubmissionID,
                        FormID = s.FormID,
                        CreatedDate = s.CreatedDate,
                        CreatedBy = s.CreatedBy,
                        Longitude = s.Longitude,
                        Latitude = s.Latitude,
                        CompletedDate = s.UpdatedDate,
                        CompletedLongitude = s.CompletedLongitude,
                        CompletedLatitude = s.CompletedLatitude,
                        Answers = s.Questions.Select(a => new AnswerModel()
                        {
                            FormQuestionID = a.QuestionID,
                            Value = a.Value,
                            Row = a.Row
                        }).ToList()
                    });

                    await DatabaseManager.Database.Submissions.SetSubmissionSyncedAsync(s.SubmissionID);
                }
                catch (UnauthorizedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Failed to push submission {s.SubmissionID}.", ex);
                }
            }
        }

        /// <summary>
        /// Push any completed workflow data to the server.
        /// </summary>
        private async Task PushWorkflowsAsync()
        {
            try
            {
                var subs = await DatabaseManager.Database.Submissions.GetCompletedWorkflowsAsync();
                // Complete is read with .Value, so a workflow without a value throws once the
                // sequence is enumerated and surfaces as the wrapped workflow failure.
                var workflowModels = subs.Select(s => new Common.Forms.WorkflowSubmissionModel
                {
                    WorkflowSubmissionID = s.WorkflowSubmissionID,
                    WorkflowID = s.WorkflowID,
                    SubmissionIDs = s.SubmissionIDs,
                    CreatedBy = s.CreatedBy,
                    CreatedDate = s.CreatedDate,
                    Completed = s.Complete.Value
                });

                // All completed workflows go in one request and are then marked synced one by one;
                // if marking fails partway, the rest stay unmarked and are sent again on the next
                // pass.
                await _serviceManager.Forms.SubmitWorkflowsAsync(workflowModels);

                foreach (var s in subs)
                {
                    await DatabaseManager.Database.Submissions.SetWorkflowSyncedAsync(s.WorkflowSubmissionID);
                }

                // Workflows belonging to jobs go in a second request built from their own query.
                var jobWorkflows = await DatabaseManager.Database.Submissions.GetWorkflowsForJobsWithCompletedSubmissionsAsync();
                var jobWorkflowModels = jobWorkflows.Select(s => new Common.Forms.WorkflowSubmissionModel
                {
                    WorkflowSubmissionID = s.WorkflowSubmissionID,
                    WorkflowID = s.WorkflowID,
                    SubmissionIDs = s.SubmissionIDs,
                    CreatedBy = s.CreatedBy,
                    CreatedDate = s.CreatedDate,
                    Completed = s.Complete
                });

                await _serviceManager.Forms.SubmitWorkflowsAsync(jobWorkflowModels);
            }
            catch (UnauthorizedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to push workflows.", ex);
            }
        }

        /// <summary>
        /// Update any job records that are not marked as completed.
        /// </summary>
        private async Task PushJobsAsync()
        {
            // Unlike the other push stages, failures here are not wrapped and reach PushPullAsync
            // as they were thrown.
            var records = await DatabaseManager.Database.Jobs.GetRecordsForSyncAsync();
            Logger.Debug($"Jobs to sync {records.Count}");
            await _serviceManager.Job.SubmitJobRecordsAsync(records);
            Logger.Debug("Jobs synced");
        }

        #endregion

        #region Push Images

        /// <summary>
        /// Push any images stored for the specified submission.
        /// </summary>
        /// <param name="submission"></param>
        private async Task PushImagesAsync(SubmissionModel submission)
        {
            // Picks answers of type image or signature (an exact, case-sensitive match) that have
            // a non-blank value; that value holds comma-separated paths.
            var files = submission
                .Questions
                .Where(w => !string.IsNullOrWhiteSpace(w.Value) && (w.QuestionType.Equals("image") || w.QuestionType.Equals("signature")))
                .Select(s => new { s.SubmissionID, s.QuestionID, s.QuestionType, s.Value });

            var fm = DependencyService.Get<IFileHelper>();

            foreach (var item in files)
            {
                // Example: submission 12, question 5 with the value "a/x.jpg,b/y.jpg" uploads
                // "12_5_x.jpg" and "12_5_y.jpg", each as image/jpeg whether it is a photo or a
                // signature.
                var paths = item.Value.Split(',');

                foreach (var filePath in paths)
                {
                    byte[] file = null;

                    // Only the file name of each stored path is kept; the file is always read from
                    // ImageStoragePath.
                    var name = fm.GetFileName(filePath);

                    // A missing or unreadable file is logged and skipped, so the submission can
                    // still be sent without it. The upload below sits outside this try, so an
                    // upload failure aborts the whole submission push.
                    try
                    {
                        file = fm.GetFile(Path.Combine(fm.ImageStoragePath, name));

                        if (file == null)
                        {
                            await Log.ErrorAsync("File null", filePath);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        await Log.ErrorAsync($"Failed to load image {filePath}.", ex);
                        continue;
                    }

                    // Create file name with prefix
                    await _serviceManager.Files.SubmitFileAsync($"{item.SubmissionID}_{item.QuestionID}_{name}", file, "image/jpeg");
                    file = null;
                }
            }

            return;
        }

        /// <summary>
        /// Push any images stored for the specified submissions.
        /// </summary>
        private async Task PushImagesAsync(List<SubmissionModel> submissions)
        {
            // Uses the same selection as the single-submission overload, but across all the given
            // submissions. Each path's read and upload share one try, so a failed upload is logged
            // and the loop moves on.
            var files = submissions.SelectMany(sm => sm.Questions
                .Where(w => !string.IsNullOrWhiteSpace(w.Value) && (w.QuestionType.Equals("image") || w.QuestionType.Equals("signature")))
                .Select(s => new { s.SubmissionID, s.QuestionID, s.QuestionType, s.Value })).ToList();

            var fm = DependencyService.Get<IFileHelper>();

            foreach (var item in files)
            {
                var paths = item.Value.Split(',');

                foreach (var filePath in paths)
                {
                    try
                    {
                        var name = fm.GetFileName(filePath);
                        var file = fm.GetFile(Path.Combine(fm.ImageStoragePath, name));

                        if (file == null)
                        {
                            await Log.ErrorAsync("Failed to find image.", filePath);
                            continue;
                        }

                        // Create file name with prefix
                        await _serviceManager.Files.SubmitFileAsync($"{item.SubmissionID}_{item.QuestionID}_{name}", file, "image/jpeg");
                    }
                    catch (Exception ex)
                    {
                        await Log.ErrorAsync($"Failed to find image {filePath}.", ex);
                    }


                }
            }

            return;
        }

        /// <summary>
        /// Uploads every picture the file helper lists under its bare file name, with no submission
        /// or question prefix; nothing is sent when the list is null.
        /// </summary>
        private async Task PushImagesAsync()
        {
            var fm = DependencyService.Get<IFileHelper>();
            var pictures = fm.GetPictures();

            if (pictures != null)
            {
                foreach (var image in pictures)
                {
                    var name = fm.GetFileName(image);
                    var file = fm.GetFile(Path.Combine(fm.ImageStoragePath, name));

                    await _serviceManager.Files.SubmitFileAsync(name, file, "image/jpeg");
                }
            }
        }

        #endregion


        #region Delete

        /// <summary>
        /// Deletes the image and signature files referenced by the submission's answers, using the
        /// same selection and name resolution as the upload path.
        /// </summary>
        private void DeleteImages(SubmissionModel submission)
        {
            var files = submission
                .Questions
                .Where(w => !string.IsNullOrWhiteSpace(w.Value) && (w.QuestionType.Equals("image") || w.QuestionType.Equals("signature")))
                .Select(s => new { s.SubmissionID, s.QuestionID, s.QuestionType, s.Value });

            var fm = DependencyService.Get<IFileHelper>();

            foreach (var item in files)
            {
                var paths = item.Value.Split(',');

                foreach (var filePath in paths)
                {
                    try
                    {
                        var name = fm.GetFileName(filePath);
                        fm.DeleteFile(Path.Combine(fm.ImageStoragePath, name));
                    }
                    catch (Exception e)
                    {
#pragma warning disable 4014
                        Task.Run(async () => { await Log.ErrorAsync("Failed to delete file.", e); });
#pragma warning restore 4014
                    }
                }
            }
        }

        private async Task CleanSubsAndJobsAsync()
        {
            var dm = DependencyService.Get<IDocumentManager>();

            // Without the DeleteJobsAfterDays setting the cutoff is now, so every synced non-job
            // submission qualifies. With a value of 7 the cutoff is midnight seven days before
            // today. A non-numeric value makes int.Parse throw and ends the pass before the last
            // sync date is saved.
            var deleteBefore = DateTime.Now;
            var s = await DatabaseManager.Database.Settings.Get(Settings.DeleteJobsAfterDays);

            if (s != null)
            {
                deleteBefore = DateTime.Today.AddDays(int.Parse(s.Value) * -1);
            }

            var subs = await DatabaseManager.Database.Submissions.GetSyncedNonJobSubmissionsAsync(deleteBefore);

            // The first failed deletion ends cleanup, wrapped with the submission ID, and later
            // submissions remain.
            foreach (var sub in subs)
            {
                try
                {
                    await sub.DeleteSubmission();
                }
                catch (Exception e)
                {
                    throw new Exception($"Failed to delete submission {sub.SubmissionID}.", e);
                }
            }

            var jobs = await JobEntity.GetJobsReadyForDeletionAsync();

            foreach (var job in jobs)
            {
                try
                {
                    await job.DeleteAsync();
                    // Job documents are removed only after the job's own deletion has succeeded.
                    dm.DeleteJobDocuments(job.JobID);
                }
                catch (Exception e)
                {
                    throw new Exception($"Failed to delete job {job.JobID}.", e);
                }
            }
        }

        #endregion
    }
}
