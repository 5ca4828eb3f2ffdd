/*
 * Adapter that lets a workflow fragment close its hosting activity through IWorkflowListener, by
 * calling Finish on the activity passed to the constructor.
 */
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace Forms.Mobile.Droid.Activities
{
    public class WorkflowListener : IWorkflowListener
    {
        readonly AppCompatActivity _workflowActivity;

        public WorkflowListener(AppCompatActivity workflowActivity)
        {
            _workflowActivity = workflowActivity;
        }

        public void Finish()
        {
            _workflowActivity.Finish();
        }
    }
}
