using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace Forms.Mobile.Droid.Activities
{
    /// <summary>
    /// Lets a workflow fragment close its hosting activity when the workflow ends.
    /// </summary>
    public class WorkflowListner : IWorkflowListener
    {
        readonly AppCompatActivity _workflowActivity;

        public WorkflowListner(AppCompatActivity workflowActivity)
        {
            _workflowActivity = workflowActivity;
        }

        public void Finish()
        {
            _workflowActivity.Finish();
        }
    }
}
