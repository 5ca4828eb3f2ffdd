/*
 * Callbacks for a job's lifecycle: started with its workflow submission ID, finished, canceled and
 * reset.
 */
using System;

namespace Forms.Mobile.Droid.Activities
{
    public interface IJobListener
    {
        void JobStarted(Guid workflowSubmissionID);
        void JobFinished();
        void JobCanceled();
        void JobReset();
    }
}
