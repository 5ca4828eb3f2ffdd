/*
 * A listener with one callback, Finish, taking no arguments.
 */
namespace Forms.Mobile.Droid.Activities
{
    public interface IWorkflowListener
    {
        void Finish();
    }
}
