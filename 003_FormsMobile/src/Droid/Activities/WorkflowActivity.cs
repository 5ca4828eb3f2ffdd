/*
 * Hosts a workflow form in a fragment container, opened with "Title", "Description", "FormID",
 * "NavigationID" and an optional "SubmissionID" extra. When a submission id is present, the saved
 * submission is loaded. The form stays editable when there is no submission or its Complete is
 * null. The root fragment can push child fragments with their own toolbar text, and the toolbar
 * back button pops them one at a time. When the back stack empties, the original title and
 * description come back.
 */
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Forms.Data.Entities.Models;
using AppCompatActivity = AndroidX.AppCompat.App.AppCompatActivity;

namespace Forms.Mobile.Droid.Activities
{
    [Android.App.Activity(Label = "Workflow", Theme = "@style/AppTheme")]
    public class WorkflowActivity : BaseActivity
    {
        string _title;
        string _description;

        int _formID;
        int _navigationID;
        string _workflowSubmissionID;
        WorkflowSubmissionModel _workflowSubmission;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.workflow_layout);
            base.OnCreate(savedInstanceState);

            // The title and description are kept in fields so they can be restored when the back
            // stack empties.
            SetToolbarTitle(_title = Intent.GetStringExtra("Title"));
            SetToolbarDescription(_description = Intent.GetStringExtra("Description"));

            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Toolbar.NavigationClick += (s, e) =>
            {
                // Back pops one child fragment, or finishes the activity when only the root form
                // is left.
                if (SupportFragmentManager.BackStackEntryCount > 0)
                    SupportFragmentManager.PopBackStack();
                else
                    Finish();
            };

            _formID = Intent.GetIntExtra("FormID", 0);
            _navigationID = Intent.GetIntExtra("NavigationID", 0);
            _workflowSubmissionID = Intent.GetStringExtra("SubmissionID");

            // Guid.Parse throws FormatException on an id that is not a GUID.
            if (!string.IsNullOrWhiteSpace(_workflowSubmissionID))
                _workflowSubmission = await WorkflowSubmissionModel.GetWorkflowSubmission(System.Guid.Parse(_workflowSubmissionID));

            // The last argument is true when there is no submission or it has no Complete value.
            var fragment = WorkflowFragment.CreateInstance(_formID, string.IsNullOrWhiteSpace(_workflowSubmissionID) ? (System.Guid?)null : System.Guid.Parse(_workflowSubmissionID), _navigationID, _workflowSubmission == null || _workflowSubmission.Complete == null);

            // The listener lets the fragment finish this activity.
            fragment.SetWorkflowListener(new WorkflowListener(this));
            fragment.LoadFragment = (title, desc, frag) =>
            {
                SetToolbarTitle(title);
                SetToolbarDescription(desc);
                // Adding to the back stack lets toolbar back return to the previous fragment.
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.container, frag).AddToBackStack(null).Commit();
            };

            SupportFragmentManager.BackStackChanged += (s, e) =>
            {
                if (SupportFragmentManager.BackStackEntryCount == 0)
                {
                    SetToolbarTitle(_title);
                    SetToolbarDescription(_description);
                }
            };

            // Replace, not Add: after a recreate the fragment manager has already put back the
            // old fragment, which this one takes the place of.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.container, fragment).Commit();
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override async void OnResume()
        {
            base.OnResume();
        }
    }
}
