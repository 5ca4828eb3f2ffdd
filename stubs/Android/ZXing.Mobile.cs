// Stand-in for ZXing.Mobile, the barcode scanner, so that the app builds and runs on this machine without Android.
// Only the types and members that the app uses. A scan waits for the text the device input gives it
// (StandIn.Hardware.Scan) and ends with ZXing.Net's Result, or null when the user backs out (CancelScan).
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        static readonly object Gate = new object();
        static TaskCompletionSource<Result> _pending;

        public static void Initialize(global::Android.App.Application app) { }

        public Task<Result> Scan()
        {
            var scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<Result> earlier;
            lock (Gate)
            {
                earlier = _pending;
                _pending = scan;
            }
            // A new scan screen replaces one still open, which ends without a result.
            earlier?.TrySetResult(null);
            return scan.Task;
        }

        internal static bool Pending
        {
            get
            {
                lock (Gate)
                {
                    return _pending != null;
                }
            }
        }

        internal static bool Finish(Result result)
        {
            TaskCompletionSource<Result> scan;
            lock (Gate)
            {
                scan = _pending;
                _pending = null;
            }
            return scan != null && scan.TrySetResult(result);
        }
    }
}
