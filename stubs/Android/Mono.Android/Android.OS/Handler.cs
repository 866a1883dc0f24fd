// Stand-in for the Android host (Mono.Android): android.os.Handler, which posts work to a looper (here the
// main loop). A handler of an app process that has ended (a restart, a test's earlier app) posts nothing.
using System;
using Android.Runtime;
using Java.Lang;

namespace Android.OS
{
    [Register("android/os/Handler")]
    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MainLooper)
        {
        }

        public Handler(Looper looper) => Looper = looper ?? Looper.MainLooper;

        public Looper Looper { get; }

        private readonly object _process = Android.App.AndroidHost.Process;

        private bool Ended => _process != null && _process != Android.App.AndroidHost.Process;

        public bool Post(Action action)
        {
            if (Ended)
                return false;
            Looper.Post(action, 0, this);
            return true;
        }

        public bool Post(IRunnable runnable)
        {
            if (Ended)
                return false;
            Looper.Post(runnable.Run, 0, runnable);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            if (Ended)
                return false;
            Looper.Post(action, delayMillis, this);
            return true;
        }

        public bool PostDelayed(IRunnable runnable, long delayMillis)
        {
            if (Ended)
                return false;
            Looper.Post(runnable.Run, delayMillis, runnable);
            return true;
        }
    }
}
