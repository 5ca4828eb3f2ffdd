/*
 * Lists a form's workflow steps through WorkflowAdapter and keeps the current workflow run in
 * _workflowSubmission. The run given in the arguments is fetched once in OnViewCreated as the
 * _given task. OnResume and OpenStepAsync take the run from that task unless one is already held.
 * Opening a step may create and save a new run, then pass the step's form, the run's ID and an
 * edit flag to a FormSubmissionFragment. CompleteAsync checks the run's submissions before
 * stamping it complete and telling the listener.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Forms.Data.Services;
using Forms.Mobile.Droid.Adapters;

namespace Forms.Mobile.Droid.Activities
{
    /// <summary>
    /// The steps of a workflow run. A step opens its submissions, linked to the run, which is
    /// created on the first step opened (where changes are allowed), in the host's LoadFragment
    /// or else in FormSubmissionActivity; Complete marks the run complete so that it syncs.
    /// </summary>
    public class WorkflowFragment : Fragment
    {
        private int _formID;
        private int _navigationID;
        private bool _allowChange;
        private bool _hideDocuments;
        private WorkflowSubmissionModel _workflowSubmission;
        /// <summary>
        /// Starts as a finished task holding null, so awaiting it does no harm when no run ID was
        /// passed.
        /// </summary>
        private Task<WorkflowSubmissionModel> _given = Task.FromResult<WorkflowSubmissionModel>(null);
        private WorkflowAdapter _adapter;
        private IWorkflowListener _workflowListener;

        /// <summary>
        /// Shows a step's fragment with its title and description.
        /// </summary>
        public Action<string, string, Fragment> LoadFragment { get; set; }

        /// <summary>
        /// A null run ID is stored as a null string, which OnViewCreated treats as no run.
        /// </summary>
        public static WorkflowFragment CreateInstance(int formID, Guid? workflowSubmissionID, int navigationID, bool allowChange, bool canDelete = true, bool allowSendToBackOffice = true, bool hideDocuments = false, string completeMessageOverride = null)
        {
            var bundle = new Bundle();
            bundle.PutInt("FormID", formID);
            bundle.PutString("WorkflowSubmissionID", workflowSubmissionID?.ToString());
            bundle.PutInt("NavigationID", navigationID);
            bundle.PutBoolean("AllowChange", allowChange);
            bundle.PutBoolean("HideDocuments", hideDocuments);

            return new WorkflowFragment { Arguments = bundle };
        }

        public void SetWorkflowListener(IWorkflowListener listener)
        {
            _workflowListener = listener;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            inflater.Inflate(Resource.Layout.fragment_workflow, container, false);

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _formID = Arguments.GetInt("FormID", 0);
            _navigationID = Arguments.GetInt("NavigationID", 0);
            _allowChange = Arguments.GetBoolean("AllowChange", false);
            _hideDocuments = Arguments.GetBoolean("HideDocuments", false);

            var list = view.FindViewById<RecyclerView>(Resource.Id.list);
            list.SetLayoutManager(new LinearLayoutManager(Context));
            _adapter = new WorkflowAdapter();
            _adapter.ItemSelected += async (s, e) => await OpenStepAsync(e.Item);
            list.SetAdapter(_adapter);

            var complete = view.FindViewById(Resource.Id.complete);
            complete.Visibility = _allowChange ? ViewStates.Visible : ViewStates.Gone;
            complete.Click += async (s, e) => await CompleteAsync();

            // The run the fragment was given is read once; OnResume and the steps wait for it.
            var workflowSubmissionID = Arguments.GetString("WorkflowSubmissionID");
            if (!string.IsNullOrWhiteSpace(workflowSubmissionID))
            {
                _given = WorkflowSubmissionModel.GetWorkflowSubmission(Guid.Parse(workflowSubmissionID));
            }
        }

        public override async void OnResume()
        {
            base.OnResume();

            // OnResume runs after OnViewCreated and again each time the user comes back from a
            // step, so the list reloads with the run's current state. Once a run is held it is
            // kept, even one created in OpenStepAsync.
            _workflowSubmission = _workflowSubmission ?? await _given;
            await _adapter.LoadAsync(_formID, _workflowSubmission?.WorkflowSubmissionID);
        }

        private async Task OpenStepAsync(WorkflowItemOverviewModel item)
        {
            // The run is looked for in the field first, then in the given task. Only when neither
            // has one and changes are allowed is a new run made and saved before the step opens,
            // so the step's submissions can be linked to it.
            _workflowSubmission = _workflowSubmission ?? await _given;
            if (_workflowSubmission == null && _allowChange)
            {
                _workflowSubmission = new WorkflowSubmissionModel
                {
                    WorkflowSubmissionID = Guid.NewGuid(),
                    NavigationID = _navigationID,
                    WorkflowID = _formID,
                    CreatedDate = DateTime.Now,
                    CreatedBy = Identity.Current.UserID
                };

                await _workflowSubmission.SaveAsync();
            }

            var bundle = new Bundle();
            bundle.PutInt("FormID", item.FormID);
            bundle.PutInt("NavigationID", _navigationID);
            // With no run, as when changes are not allowed and none was given, the ID is a null
            // string and AllowChange is false.
            bundle.PutString("WorkflowSubmissionID", _workflowSubmission?.WorkflowSubmissionID.ToString());
            // Editable while the run exists and is neither complete nor synced.
            bundle.PutBoolean("AllowChange", _workflowSubmission != null && _workflowSubmission.Complete == null && _workflowSubmission.SyncDate == null);
            bundle.PutBoolean("HideDocuments", _hideDocuments);
            bundle.PutString("Title", item.Description);

            // A host that sets LoadFragment shows the step inside itself. Otherwise the same
            // bundle becomes the extras of a new FormSubmissionActivity.
            if (LoadFragment != null)
            {
                LoadFragment(item.Description, "", new FormSubmissionFragment { Arguments = bundle });
            }
            else
            {
                StartActivity(new Intent(Context, typeof(FormSubmissionActivity)).PutExtras(bundle));
            }
        }

        private async Task CompleteAsync()
        {
            // The run must exist and have submissions, all complete, with the required ones
            // present. These are the same checks as JobCanComplete in JobData.
            if (_workflowSubmission != null && await _workflowSubmission.HasSubmissions() && await _workflowSubmission.AllSubmissionsComplete() && await _workflowSubmission.HasRequiredSubmissions())
            {
                // The run is stamped with the device's local time before saving, and the listener
                // is told only after the save.
                _workflowSubmission.Complete = DateTime.Now;
                await _workflowSubmission.SaveAsync();

                _workflowListener?.Finish();
                return;
            }

            // Any failed check, including having no run at all, shows this alert and leaves the
            // run unchanged.
            new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
                .SetTitle("Work not complete")
                .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                .SetMessage("Please complete all work in progress before continuing.")
                .SetNegativeButton("OK", (o, ev) => { })
                .Show();
        }
    }
}
