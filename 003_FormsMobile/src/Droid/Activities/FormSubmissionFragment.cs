/*
 * Shows the submissions of one form in a list and opens a form or workflow activity to edit one or
 * start a new one. OnViewCreated reads the settings from the arguments bundle, builds the
 * SubmissionAdapter and wires its clicks. It then asks for missing permissions and, when a
 * workflow submission ID was passed, loads that workflow submission. OnResume reloads the list
 * each time the fragment returns to the foreground. OnActivityResult uses the request code and the
 * returned extras to link a new submission to the loaded workflow submission, or to remove a
 * deleted one from it.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

using Forms.Data.Entities.Models;
using Forms.Data.Services;
using Forms.Mobile.Droid.Adapters;
using System.Threading.Tasks;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Android.Content.PM;
using Forms.Mobile.Droid.Core;

namespace Forms.Mobile.Droid.Activities
{
    public class FormSubmissionFragment : Fragment
    {
        private int _navigationID = 0;
        private int _formID;
        private string _workflowSubmissionID;
        private bool _isWorkflow;
        private bool _allowChange;
        private bool _hideDocuments;

        private string _title;
        private string _description;

        private SubmissionAdapter _adapter;
        private WorkflowSubmissionModel _workflowSubmission;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Arguments must be set when the fragment is created. Missing keys fall back to these
            // defaults, so a bundle without AllowChange still permits editing and new entries.
            this._navigationID = this.Arguments.GetInt("NavigationID", 0);
            this._formID = Arguments.GetInt("FormID", 0);
            this._workflowSubmissionID = Arguments.GetString("WorkflowSubmissionID");
            this._isWorkflow = Arguments.GetBoolean("IsWorkflow", false);
            this._allowChange = Arguments.GetBoolean("AllowChange", true);
            this._hideDocuments = Arguments.GetBoolean("HideDocuments", false);

            this._title = Arguments.GetString("Title");
            this._description = Arguments.GetString("Description");


            RecyclerView recyclerView = View.FindViewById<RecyclerView>(Resource.Id.RecyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this.Context));

            // The adapter is scoped by form, the current identity's user, navigation and the
            // optional workflow submission. It is assigned before the first await, so OnResume,
            // which the lifecycle runs after this, finds it set.
            this._adapter = new SubmissionAdapter(_formID, Identity.Current.UserID, _navigationID, _workflowSubmissionID);
            // Tapping a row reopens that submission in WorkflowActivity when the fragment shows a
            // workflow, and otherwise in FormActivity.
            this._adapter.ItemClick += (s, e) =>
             {
                 Intent fillActivity = null;
                 if (_isWorkflow)
                 {
                     fillActivity = new Intent(this.Context, typeof(WorkflowActivity));
                 }
                 else
                 {
                     fillActivity = new Intent(this.Context, typeof(FormActivity));
                 }

                 // The existing-submission path sends SubmissionID, but it never sends the
                 // workflow flags. It uses request code 1: the submission is already linked, so
                 // OnActivityResult only unlinks it when it is deleted.
                 fillActivity.PutExtra("SubmissionID", e.Submission.SubmissionID.ToString());
                 fillActivity.PutExtra("Title", this._title);
                 fillActivity.PutExtra("Description", _description);
                 fillActivity.PutExtra("FormID", this._formID);
                 fillActivity.PutExtra("NavigationID", this._navigationID);
                 fillActivity.PutExtra("AllowChange", this._allowChange);
                 fillActivity.PutExtra("HideDocuments", this._hideDocuments);

                 this.StartActivityForResult(fillActivity, 1);
             };

            this._adapter.Loaded += (s, e) =>
            {
                // The empty-list message shows only when a load finishes with zero submissions.
                this.View.FindViewById(Resource.Id.txtNoSubmissions).Visibility = this._adapter.SubmissionCount > 0 ? ViewStates.Gone : ViewStates.Visible;
            };
            recyclerView.SetAdapter(this._adapter);

            // When changes are not allowed, the add area is hidden and no handler is attached, so
            // no new submission can be started from here.
            if (this._allowChange == true)
            {
                this.View.FindViewById(Resource.Id.NewSubmission).Click += (s, e) =>
                 {
                     Intent fillActivity = null;
                     if (_isWorkflow)
                     {
                         fillActivity = new Intent(this.Context, typeof(WorkflowActivity));
                     }
                     else
                     {
                         fillActivity = new Intent(this.Context, typeof(FormActivity));
                     }

                     // Unlike the edit path, no SubmissionID or AllowChange extra is sent here.
                     fillActivity.PutExtra("FormID", this._formID);
                     fillActivity.PutExtra("Title", this._title);
                     fillActivity.PutExtra("Description", _description);
                     fillActivity.PutExtra("NavigationID", this._navigationID);
                     fillActivity.PutExtra("HideDocuments", this._hideDocuments);

                     // Request code 2 marks a new plain-form submission, which is the only case
                     // OnActivityResult links. A new workflow submission uses 1, so its result is
                     // only checked for deletion. For example, with _isWorkflow false and a
                     // workflow submission loaded, an Ok result with SID and no Deleted flag is
                     // linked and the list reloads.
                     this.StartActivityForResult(fillActivity, _isWorkflow  ? 1 : 2);
                 };
            }
            else
            {
                this.View.FindViewById(Resource.Id.AddSubmissionLayout).Visibility = ViewStates.Gone;
            }

            // Runs before the workflow submission load below, so the permission prompt does not
            // wait on that await.
            this.CheckPermissions();

            if (!string.IsNullOrWhiteSpace(this._workflowSubmissionID))
            {
                // Until this await completes the field stays null, and OnActivityResult skips both
                // linking and unlinking.
                _workflowSubmission = await WorkflowSubmissionModel.GetWorkflowSubmission(Guid.Parse(this._workflowSubmissionID));
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_form_submission, container, false);
        }

        /// <summary>
        /// Only Ok results are handled, and they must carry an SID extra holding a GUID string,
        /// since Guid.Parse throws on null or malformed text.
        /// </summary>
        public override async void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (resultCode == Android.App.Result.Ok)
            {
                var submissionID = Guid.Parse(data.GetStringExtra("SID"));
                if (this._workflowSubmission != null)
                {
                    // Deleted set to true means the form removed the submission, so it is detached
                    // from the job, whichever request opened it; only a new one is linked.
                    var deleted = data.GetBooleanExtra("Deleted", false);
                    if (deleted)
                    {
                        await this.DeleteWorkflowSubmissionItemAsync(submissionID);
                    }
                    else if (requestCode == 2)
                    {
                        await this.CreateWorkflowSubmissionItemAsync(submissionID);
                        // The list is reloaded after linking so that it reflects the new link.
                        await this._adapter.LoadAsync();
                    }
                }

            }
        }

        /// <summary>
        /// Thin wrappers over the workflow submission model. Both need _workflowSubmission loaded,
        /// which OnActivityResult checks first.
        /// </summary>
        private async Task CreateWorkflowSubmissionItemAsync(Guid submissionID)
        {
            await this._workflowSubmission.LinkSubmission(submissionID);
        }

        private async Task DeleteWorkflowSubmissionItemAsync(Guid submissionID)
        {
            await this._workflowSubmission.DeleteSubmission(submissionID);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Asks only when at least one of write storage, fine location or camera is denied. It then
        /// requests those three plus read storage in one prompt, with request code 2, which goes to
        /// the permission callback and not to OnActivityResult.
        /// </summary>
        private void CheckPermissions()
        {
            if (ContextCompat.CheckSelfPermission(this.Context, Android.Manifest.Permission.WriteExternalStorage) == Permission.Denied ||
                ContextCompat.CheckSelfPermission(this.Context, Android.Manifest.Permission.AccessFineLocation) == Permission.Denied ||
                ContextCompat.CheckSelfPermission(this.Context, Android.Manifest.Permission.Camera) == Permission.Denied)
            {
                ActivityCompat.RequestPermissions(this.Activity,
                        new string[]
                        {
                            Android.Manifest.Permission.AccessFineLocation,
                            Android.Manifest.Permission.Camera,
                            Android.Manifest.Permission.ReadExternalStorage,
                            Android.Manifest.Permission.WriteExternalStorage
                        }, 2);
            }
        }


        /// <summary>
        /// Runs on every return to the foreground, including after a form activity closes, so the
        /// list is refreshed then.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            // Load failures are logged, and the list keeps whatever it showed before.
            try
            {
                await this._adapter.LoadAsync();
            }
            catch (Exception ex)
            {
                await Forms.Data.Log.ErrorAsync("Failed to load submissions", ex);
            }
        }
    }
}
