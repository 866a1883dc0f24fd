// Stand-in for the Android host (Mono.Android): android.os.Handler, which posts work to a looper (here the
// main loop).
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

        public bool Post(Action action)
        {
            Looper.Post(action, 0, this);
            return true;
        }

        public bool Post(IRunnable runnable)
        {
            Looper.Post(runnable.Run, 0, runnable);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Post(action, delayMillis, this);
            return true;
        }

        public bool PostDelayed(IRunnable runnable, long delayMillis)
        {
            Looper.Post(runnable.Run, delayMillis, runnable);
            return true;
        }
    }
}
