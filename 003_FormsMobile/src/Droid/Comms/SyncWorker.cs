/*
 * An AndroidX WorkManager worker; its constructor only hands the Android context and worker
 * parameters on to the base Worker.
 */
using Android.Content;
using AndroidX.Work;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Comms
{
    public class SyncWorker : Worker
    {
        public SyncWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public override ListenableWorker.Result DoWork()
        {
            return null;
        }
    }
}
