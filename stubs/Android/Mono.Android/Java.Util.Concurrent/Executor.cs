// Stand-in for the Android host (Mono.Android: java.util.concurrent.Executor), the type ContextCompat's
// main executor is handed out as (used by AndroidX.Biometric). Not named by the app itself.
using Android.Runtime;

namespace Java.Util.Concurrent
{
    [Register("java/util/concurrent/Executor")]
    public interface IExecutor : IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }
}
