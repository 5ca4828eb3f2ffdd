/*
 * Supplies the tabbed pages of a job screen. The tab titles come from the job_tabs string array,
 * and each position is turned into a fragment for the same schedule. Position 0 shows the job
 * details, 1 the workflow for the given form and submission, and 2 the job documents.
 */
using System;
using Android.Content;
using AndroidX.Fragment.App;
using Forms.Mobile.Droid.Activities;
using Java.Lang;

namespace Forms.Mobile.Droid.Adapters
{
    public class JobFragmentAdapter : FragmentPagerAdapter
    {
        private readonly FragmentManager _fragmentManager;
        private readonly int _scheduleID;
        private readonly int _formID;
        private readonly Guid? _workflowSubmissionID;
        private string[] _tabs;
        private readonly Context _context;

        public JobFragmentAdapter(int scheduleID, int formID, Guid? workflowSubmissionID, FragmentManager fm, Context context) : base(fm)
        {
            _fragmentManager = fm;
            _scheduleID = scheduleID;
            _formID = formID;
            _workflowSubmissionID = workflowSubmissionID;
            _context = context;
            // Read once here; both Count and the page titles depend on this array.
            _tabs = _context.Resources.GetStringArray(Resource.Array.job_tabs);
        }

        public override int Count => _tabs.Length;

        public override Fragment GetItem(int position)
        {
            // Positions other than 0, 1 and 2 leave this null.
            Fragment fragment = null;
            switch (position)
            {
                case 0:
                    fragment = JobDetailsFragment.CreateInstance(_scheduleID);
                    break;
                case 1:
                    fragment = WorkflowFragment.CreateInstance(_formID, _workflowSubmissionID, _scheduleID, false, false, false, false, "This Submission is now complete.");
                    break;
                case 2:
                    fragment = JobDocsFragment.CreateInstance(_scheduleID);
                    break;
            }

            return fragment;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // The tab text is wrapped in a Java string because the pager reads its titles as
            // ICharSequence.
            return new Java.Lang.String(_tabs[position]);
        }
    }
}
