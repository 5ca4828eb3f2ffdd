using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Forms.Common.Forms;
using Forms.Common.Jobs;
using Forms.Data;
using Forms.Data.Entities;
using System.Linq;
using Android.Webkit;
using Forms.Data.Entities.Models;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using Forms.Mobile.Droid.Core;
using Android.Widget;
using Forms.Mobile.Droid.Extensions;
using WorkflowSubmissionModel = Forms.Data.Entities.Models.WorkflowSubmissionModel;

namespace Forms.Mobile.Droid.Activities
{
	/// <summary>
	/// 
	/// JobDetailsFragment is the screen that handles the tasks for the specified job.
	/// 
	/// Tasks usually concern visits to a location, a set of questions that need to be answered for a job, or documentation that needs to be signed.
	/// 
	/// Task submission times and locations are usually stored.
	/// 
	/// After submission of a task, the outcome of that task can generate other tasks that need to be completed before the job is considered complete. Workflows allow you to specify the requirements for a job.
	/// 
	/// This means that the job is a collection of 'submissions'. Once all tasks in the collection have been completed for a job then that job can be 'completed' and another job creation can be the outcome.
	/// 
	/// Before starting a job, some jobs have required documentation that needs to be read and agreed to before the job can be started.
	/// 
	/// </summary>
	
	public class JobDetailsFragment : Fragment, IActivityResultCallback
	{
		private string _completeMessageOverride = "This Submission is now complete.";
		private LinearLayout _controls;
		private View _start;
		private View _cancel;
		private View _complete;
		private View _cancelInProgress;
		private View _loader;
		private View _details;
		private RecyclerView _formList;
		private int _scheduleID;
		private JobAdapter _jobAdapter;
		private Task _loadingTask;
		private JobEntity _job;
		private ScheduleModel _schedule;
		private FormEntity _form;
		private JobRecordEntity _record;
		private IJobListener _jobListener;
		private View _statusInProgress;
		private View _statusComplete;
		private View _statusCancelled;
		private View _statusSynced;
		private View _statusRemoved;
		private WorkflowSubmissionModel _workflowSubmission;
		private ActivityResultLauncher _formLauncher;
		private Task _processingResults;
		private bool _allowSendToBackOffice;


		public static JobDetailsFragment CreateInstance(int scheduleID)
		{
			var fragment = new JobDetailsFragment();
			var bundle = new Bundle();
			bundle.PutInt("ScheduleID", scheduleID);
			fragment.Arguments = bundle;
			return fragment;
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);

			_jobListener = (IJobListener)context;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_scheduleID = Arguments.GetInt("ScheduleID", 0);
		}

		/// <summary>
		/// Runs on every resume, including return from a form, so the job, record and workflow
		/// submission are re-read each time rather than kept from the last visit.
		/// </summary>
		public override async void OnResume()
		{
			base.OnResume();

			_loader.Visibility = Android.Views.ViewStates.Visible;
			_details.Visibility = Android.Views.ViewStates.Gone;

			// Blocks the UI thread until the result task started in OnActivityResult has linked or
			// deleted the returned submission, so the reload below sees that change. The task is
			// then cleared, and a failure in it is logged once rather than thrown on every resume.
			if (_processingResults != null)
			{
				try
				{
					_processingResults.Wait();
				}
				catch (AggregateException ex)
				{
					await Log.ErrorAsync("Failed to process the form result", ex);
				}
				_processingResults = null;
			}

			_job = await JobEntity.GetForScheduleAsync(_scheduleID);
			
			// FirstOrDefault can give null here, and SetButtonState then reads _schedule.Active,
			// so the job must carry a schedule with this ID.
			_schedule = _job.Schedules.Where(w => w.ScheduleID == _scheduleID).FirstOrDefault();
			_form = await FormEntity.GetAsync(_job.FormID);
			_record = await JobRecordEntity.GetAsync(_scheduleID);

			if (_record != null && _record.Submissions.Any())
			{
				// Only the first entry of Submissions is read, though the record is built to hold
				// more than one.
				_workflowSubmission = await WorkflowSubmissionModel.GetWorkflowSubmission(_record.Submissions[0].SubmissionID);
			}

			_jobAdapter = new JobAdapter(this.Activity as AndroidX.AppCompat.App.AppCompatActivity, _form.FormID, _job.JobID);

			await _jobAdapter.LoadAdapterAsync();

			// The adapter is set on the main thread, while the loader and details toggles below
			// run right after posting, which may be before this block runs.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				SetButtonState();

				_formList.SetAdapter(_jobAdapter);
				_jobAdapter.NotifyDataSetChanged();
			});

			_loader.Visibility = Android.Views.ViewStates.Gone;
			_details.Visibility = Android.Views.ViewStates.Visible;
		}

		/// <summary>
		/// Every control is reset to a default first, so the switch only has to turn things on for
		/// each state. A missing record is treated the same as Pending.
		/// </summary>
		private void SetButtonState()
		{
			// default
			_start.Visibility = Android.Views.ViewStates.Visible;
			_cancel.Visibility = Android.Views.ViewStates.Visible;
			_complete.Visibility = Android.Views.ViewStates.Gone;
			_cancelInProgress.Visibility = Android.Views.ViewStates.Gone;
			_controls.Visibility = Android.Views.ViewStates.Gone;
			_statusCancelled.Visibility = Android.Views.ViewStates.Gone;
			_statusComplete.Visibility = Android.Views.ViewStates.Gone;
			_statusInProgress.Visibility = Android.Views.ViewStates.Gone;
			_statusSynced.Visibility = Android.Views.ViewStates.Gone;
			_statusRemoved.Visibility = Android.Views.ViewStates.Gone;

			// job record can sometimes be null within this context, we ignore it
			if (_record != null)
			{
				switch (_record.CurrentState)
				{
					case Forms.Common.Jobs.JobStates.Started:
						_start.Visibility = Android.Views.ViewStates.Gone;
						_complete.Visibility = Android.Views.ViewStates.Visible;
						_cancelInProgress.Visibility = Android.Views.ViewStates.Visible;
						_controls.Visibility = Android.Views.ViewStates.Visible;
						_statusInProgress.Visibility = Android.Views.ViewStates.Visible;
						break;
					case Forms.Common.Jobs.JobStates.Canceled:
						_statusCancelled.Visibility = Android.Views.ViewStates.Visible;
						break;
					case Forms.Common.Jobs.JobStates.Complete:
						_statusComplete.Visibility = Android.Views.ViewStates.Visible;
						break;
					case Forms.Common.Jobs.JobStates.Pending:
						_start.Visibility = Android.Views.ViewStates.Visible;
						_cancel.Visibility = Android.Views.ViewStates.Visible;
						_controls.Visibility = Android.Views.ViewStates.Visible;
						break;
					default:
						break;
				}
			}
			else
			{
				_start.Visibility = Android.Views.ViewStates.Visible;
				_cancel.Visibility = Android.Views.ViewStates.Visible;
				_controls.Visibility = Android.Views.ViewStates.Visible;
			}

			// workflow submission record can sometimes be null within this context, we ignore it
			if (_workflowSubmission != null)
			{
				// this is done seperately to the JobState system as they will not match.
				// Example: A job state can be In Progress and there is no SyncDate, but workflow submissions exists and have been sent to a back office.
				if (_workflowSubmission.SyncDate.HasValue)
				{
					_statusSynced.Visibility = Android.Views.ViewStates.Visible;
					_controls.Visibility = Android.Views.ViewStates.Gone;
				}
			}


			// A schedule that is no longer active hides the controls last, overriding every state
			// above.
			if (!_schedule.Active)
			{
				_controls.Visibility = Android.Views.ViewStates.Gone;
				_statusRemoved.Visibility = Android.Views.ViewStates.Visible;
			}

			// The list gets a 55dp bottom margin only while the control bar shows, so the bar
			// never covers the last rows.
			var layoutParams = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
			layoutParams.BottomMargin = _controls.Visibility == Android.Views.ViewStates.Gone ? 0 : Context.Dip(55);

			_formList.LayoutParameters = layoutParams;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_job, container, false);

			_controls = view.FindViewById<LinearLayout>(Resource.Id.controls);
			_start = view.FindViewById(Resource.Id.start);
			_cancel = view.FindViewById(Resource.Id.cancel);
			_complete = view.FindViewById(Resource.Id.complete);
			_cancelInProgress = view.FindViewById(Resource.Id.cancel_inprogress);
			_loader = view.FindViewById(Resource.Id.loader);
			_details = view.FindViewById(Resource.Id.details);

			_formList = view.FindViewById<RecyclerView>(Resource.Id.form_list);
			_formList.SetLayoutManager(new LinearLayoutManager(Context));

			_start.Click += async (s, e) =>
			 {
				 try
				 {
					 _start.Enabled = false;


					 // Check if - this job has docs and these docs have been 'agreed' (read) or not. 
					 // If they have not agreed to these you cannot start and have to inform them they need to agree first
					 var noAgree = await _job.DocumentsNotReadAsync(_scheduleID);

					 if (noAgree)
					 {
						 new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
						.SetTitle("Start Job")
						.SetIcon(Android.Resource.Drawable.IcDialogAlert)
						.SetMessage("Please read all required documentation to start this job.")
						.SetNegativeButton("OK", (o, ev) =>
						{
							return;
						})
						.Show();

						 return;
					 }


					 // With RequiresFirstForm, no record is created here. The job only starts when
					 // the first form comes back OK, through OnActivityResult and
					 // CreateWorkflowSubmissionItemAsync.
					 if (_form.RequiresFirstForm)
					 {
						 // First() throws on an empty WorkflowItems. The catch below then logs it
						 // as a failed start.
						 var first = _form.WorkflowItems.OrderBy(o => o.Order).First();

						 await LaunchFormActivityAsync(first.Description, "", first.FormID);
					 }
					 else
					 {
						 // No initial form - so just create job and do we open the very first form? (from the forms tasks) or just wait for their input?  
						 await CreateJobWorkflowAsync();

						 if (_form.OpenFirstFormOnStart)
						 {
							 var first = _form.WorkflowItems.OrderBy(o => o.Order).First();

							 await LaunchFormActivityAsync(first.Description, "", first.FormID);
						 }

						 // Only this branch refreshes the buttons, since the other one has not
						 // changed the job state yet.
						 SetButtonState();
					 }
				 }
				 catch (Exception ex)
				 {
					 await Log.ErrorAsync($"Failed to start job {_job?.JobID ?? -1}", ex);
				 }
				 finally
				 {
					 _start.Enabled = true;
				 }
			 };

			_statusInProgress = view.FindViewById(Resource.Id.statusInProgress);
			_statusComplete = view.FindViewById(Resource.Id.statusCompleted);
			_statusCancelled = view.FindViewById(Resource.Id.statusCancelled);
			_statusSynced = view.FindViewById(Resource.Id.statusSynced);
			_statusRemoved = view.FindViewById(Resource.Id.statusRemoved);

			_cancel.Click += async (s, e) => await CancelAsync();

			_cancelInProgress.Click += async (s, e) => await ResetAsync();

			_complete.Click += async (s, e) =>
			{
				if (_workflowSubmission != null)
				{
					var hasSubs = await _workflowSubmission.HasSubmissions();
					var subsComplete = await _workflowSubmission.AllSubmissionsComplete();
					var requiredSubs = await _workflowSubmission.HasRequiredSubmissions();

					// Completion needs at least one submission, all of them complete and the
					// required ones present. Anything short of that falls through to
					// CantCompleteAlert.
					if (hasSubs && subsComplete && requiredSubs)
					{
						new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
							.SetTitle("Complete Job")
							.SetIcon(Android.Resource.Drawable.IcMenuInfoDetails)
							.SetMessage("Are you sure you want to complete this job?")
							.SetNegativeButton("No", (o, ev) =>
							{
								return;
							})
							.SetPositiveButton("Yes", async (o, ev) =>
							{
								try
								{
									_complete.Enabled = false;

									// The workflow submission is stamped complete before the
									// record state changes, so a failure between the two leaves
									// the record In Progress.
									_workflowSubmission.Complete = DateTime.Now;

									await _workflowSubmission.SaveAsync();

									await _record.UpdateStateAsync(Forms.Common.Jobs.JobStates.Complete);
									await _record.SaveAsync();

									_jobListener.JobFinished();
									SetButtonState();
								}
								catch (Exception ex)
								{
									await Log.ErrorAsync("Failed to complete job", ex);
								}
								finally
								{
									_complete.Enabled = true;
								}
							})
							.Show();

						return;
					}
				}

				CantCompleteAlert();
			};

			_formLauncher = RegisterForActivityResult(new ActivityResultContracts.StartActivityForResult(), this);

			return view;
		}

		/// <summary>
		/// Creates and saves the workflow submission, then a record in progress that links to it.
		/// When started is null, the current time is used for both.
		/// </summary>
		private async Task CreateJobWorkflowAsync(DateTime? started = null)
		{
			_workflowSubmission = new WorkflowSubmissionModel
			{
				WorkflowSubmissionID = Guid.NewGuid(),
				NavigationID = _scheduleID,
				WorkflowID = _form.FormID,
				CreatedDate = started ?? DateTime.Now,
				CreatedBy = Forms.Data.Services.Identity.Current.UserID,
			};

			await _workflowSubmission.SaveAsync();

			_record = new JobRecordEntity
			{
				ScheduleID = _scheduleID,
				JobID = _job.JobID,
				CreatedDate = started ?? DateTime.Now,
			};

			// add the workflow submission ID to the job record (intended to be N amount)
			_record.Submissions.Add(new JobSubmissionModel
			{
				ScheduleID = _scheduleID,
				JobID = _job.JobID,
				SubmissionID = _workflowSubmission.WorkflowSubmissionID,
			});

			await _record.UpdateStateAsync(Forms.Common.Jobs.JobStates.Started);
			await _record.SaveAsync();



			_jobListener.JobStarted(_workflowSubmission.WorkflowSubmissionID);
		}

		private async Task ResetAsync()
		{
			// A job with any synced submission cannot be restarted. _workflowSubmission must be
			// non-null here.
			var hasSyncedSubs = await _workflowSubmission.HasSyncedSubmissions();

			if (hasSyncedSubs)
			{
				new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
					.SetTitle("Restart Job")
					.SetIcon(Android.Resource.Drawable.IcDialogAlert)
					.SetMessage($"Unable to restart job.\r\n\r\nOne or more submissions have been submitted.")
					.SetNegativeButton("Close", (o, ev) =>
					{
						return;
					})
					.Show();
			}
			else
			{
				new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
					.SetTitle("Restart Job")
					.SetIcon(Android.Resource.Drawable.IcDialogAlert)
					.SetMessage($"This will delete all work done and set the job back to pending.\r\n\r\nDo you wish to continue?")
					.SetPositiveButton("Reset", async (a, b) =>
					{
						try
						{
							_cancelInProgress.Enabled = false;

							// The state is set to Pending before the record is deleted. Clearing
							// the fields afterwards makes SetButtonState show the Pending layout.
							await _record.UpdateStateAsync(Forms.Common.Jobs.JobStates.Pending);
							await _record.DeleteAsync();

							_record = null;
							_workflowSubmission = null;

							_jobListener.JobReset();

							SetButtonState();
						}
						finally
						{
							_cancelInProgress.Enabled = true;
						}
					})
					.SetNegativeButton("Back", (o, ev) =>
					{
						return;
					})
					.Show();
			}
		}

		private async Task CancelAsync()
		{
			try
			{
				_cancel.Enabled = false;
				// Cancel is offered when no work exists, or when all existing work is complete.
				// Open submissions block it.
				if (_workflowSubmission == null || await _workflowSubmission.AllSubmissionsComplete())
				{
					new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
						.SetTitle("Cancel Job")
						.SetIcon(Android.Resource.Drawable.IcDelete)
						.SetMessage("Are you sure you want to cancel this job?")
						.SetNegativeButton("No", (o, ev) =>
						{
							return;
						})
						.SetPositiveButton("Yes", async (o, ev) =>
						{
							_cancel.Enabled = false;

							if (_workflowSubmission != null)
							{
								_workflowSubmission.Complete = DateTime.Now;
								await _workflowSubmission.SaveAsync();
							}

							// A job never started has no record yet: it is made as
							// CreateJobWorkflowAsync makes it, then cancelled.
							if (_record == null)
							{
								_record = new JobRecordEntity
								{
									ScheduleID = _scheduleID,
									JobID = _job.JobID,
									CreatedDate = DateTime.Now,
								};
							}

							await _record.UpdateStateAsync(Forms.Common.Jobs.JobStates.Canceled);
							await _record.SaveAsync();

							_jobListener.JobCanceled();

							_cancel.Enabled = true;

							SetButtonState();
						})
						.Show();
				}
				else
				{
					CantCancelAlert();
				}
			}
			catch (Exception ex)
			{
				await Log.ErrorAsync($"Failed to cancel job {_job?.JobID ?? -1}", ex);
			}
			finally
			{
				_cancel.Enabled = true;
			}
		}

		private void CantCompleteAlert()
		{
			new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
				.SetTitle("Work not complete")
				.SetIcon(Android.Resource.Drawable.IcDialogAlert)
				.SetMessage("Please complete all work in progress before continuing.")
				.SetNegativeButton("OK", (o, ev) =>
				{
					return;
				})
				.Show();
		}

		private void CantCancelAlert()
		{
			new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
				.SetTitle("Work not complete")
				.SetIcon(Android.Resource.Drawable.IcDialogAlert)
				.SetMessage("Please complete or remove all work in progress before canceling.")
				.SetNegativeButton("OK", (o, ev) =>
				{
					return;
				})
				.Show();
		}

		private async Task LaunchFormActivityAsync(string title, string description, int formID)
		{
			var fi = new Intent(Context, typeof(FormActivity));

			if (_workflowSubmission != null)
			{
				// Reopens the worker's existing submission for this form, if there is one, instead
				// of starting a new one.
				var subs = await FormEntity.GetSubmissionsForWorkflowAsync(_workflowSubmission.WorkflowSubmissionID.ToString(), formID, Forms.Data.Services.Identity.Current.UserID);

				if (subs.Any())
				{
					fi.PutExtra("SubmissionID", subs.First().SubmissionID.ToString());
				}
			}

			fi.PutExtra("Title", title);
			fi.PutExtra("Description", description);
			fi.PutExtra("FormID", formID);
			fi.PutExtra("NavigationID", _job.JobID);
			fi.PutExtra("CanDelete", false); // never allow delete in regards to job workflows - deleting will be handled by the records & template for the job.
			fi.PutExtra("CompleteMessageOverride", _completeMessageOverride);
			fi.PutExtra("AllowSendToBackOffice", _allowSendToBackOffice);

			// Determine if we wish to allow the change the submission, we only allow changes if the following are met:
			// - The job itself is still 'in progress' - Meaning it has not been sent to the back office yet, or re-opened from the back office to action something.
			// - The submission itself (workflow submission for a job) can only be in one of three states:
			//    - Some Submissions have not been completed yet (are not complete) in which case we can allow any of these to be modified.
			//    - All Submissions completed and submitted to the back office (waiting for a new job to be opened if workflow dictates) - **cannot allow to change anything**
			//    - All Submissions completed and NOT submitted to the back office (and not the first submission, there will not be any, in which case its N+1 and only N+1 - before N+2) - this is the overall 'complete' submission for the job - not a workflow complete and push
			if (_workflowSubmission != null)
			{
				// A completed or synced workflow makes the form read-only. Otherwise the
				// AllowChange extra is left unset.
				if (_workflowSubmission.Complete.HasValue || _workflowSubmission.SyncDate.HasValue)
				{
					fi.PutExtra("AllowChange", false);
				}
			}


			_formLauncher.Launch(fi);
		}

		/// <summary>
		/// Called by the launcher registered in OnCreateView. Only OK results with data are
		/// processed.
		/// </summary>
		public async void OnActivityResult(Java.Lang.Object result)
		{
			var activityResult = result as ActivityResult;

			if (activityResult != null)
			{
				var resultCode = activityResult.ResultCode;
				var data = activityResult.Data;

				if (resultCode == (int)Android.App.Result.Ok)
				{
					// depending on the resulting creation or deletion of additional workflow forms, we'll 
					// create a new workflow submission entity and attach the form submission to it.
					_processingResults = Task.Run(async () =>
					{
						var sid = Guid.Parse(data.GetStringExtra("SID"));

						// if deleted, then continue to do it
						if (data.GetBooleanExtra("Deleted", false))
						{
							await DeleteWorkflowSubmissionItemAsync(sid);
						}
						else
						{
							// anything else we need to create a new submission entity and attach it
							// to the parent one (if it does not exist already).
							var formID = data.GetIntExtra("FormID", 0);
							// Started is read as a DateTime binary value. When it is missing,
							// FromBinary(0) gives DateTime.MinValue.
							var started = System.DateTime.FromBinary(data.GetLongExtra("Started", 0));

							// if this form already has a submission then we will edit the submission.
							// (i.e. the workflow definition allows for multiple forms to be created dependent on answers etc.)
							if (_workflowSubmission == null || !(await FormEntity.GetSubmissionsForWorkflowAsync(_workflowSubmission.WorkflowSubmissionID.ToString(), formID, Forms.Data.Services.Identity.Current.UserID)).Any())
							{
								await CreateWorkflowSubmissionItemAsync(sid, started);

							}
						}

						Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
						{
							SetButtonState();
						});

					});
				}
			}
		}

		/// <summary>
		/// Creates the job workflow on demand, so the first returned form also starts the job.
		/// </summary>
		private async Task CreateWorkflowSubmissionItemAsync(Guid submissionID, DateTime? started = null)
		{
			if (_workflowSubmission == null)
			{
				await CreateJobWorkflowAsync(started);
			}

			await _workflowSubmission.LinkSubmission(submissionID);
		}

		private async Task DeleteWorkflowSubmissionItemAsync(Guid submissionID)
		{
			// Assumes a workflow submission exists, since a deleted form implies one was linked.
			await _workflowSubmission.DeleteSubmission(submissionID);
		}
	}
}
