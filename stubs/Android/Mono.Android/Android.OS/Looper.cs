// Stand-in for the Android host (Mono.Android): android.os.Looper, the app's main loop. Work posted to it
// runs one item at a time on the thread that runs the loop (the main thread). Running it (Loop, or, for
// the host and tests, RunUntilIdle / RunUntil) makes that thread the main thread: it sets the thread's
// SynchronizationContext and the Essentials stand-in's MainThread.MainContext to a context that posts
// here, so MainThread calls and awaits on the main thread come back to this loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;

namespace Android.OS
{
    [Register("android/os/Looper")]
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper Main = new Looper();

        private readonly object _lock = new object();
        private readonly List<(long due, long seq, object token, Action action)> _queue = new List<(long, long, object, Action)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _seq;
        private bool _quit;
        private Thread _thread;

        private Looper()
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper => Main;

        public bool IsCurrentThread => _thread == System.Threading.Thread.CurrentThread;

        /// <summary>Stand-in-only: the context that posts to this loop.</summary>
        public SynchronizationContext SynchronizationContext { get; }

        /// <summary>
        /// Stand-in-only: makes the calling thread the main thread (its SynchronizationContext and
        /// MainThread.MainContext post to this loop). Loop, RunUntilIdle and RunUntil call it.
        /// </summary>
        public static void PrepareMainLooper()
        {
            if (Main._thread == System.Threading.Thread.CurrentThread)
                return;
            Main._thread = System.Threading.Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Main.SynchronizationContext);
            MainThread.MainContext = Main.SynchronizationContext;
        }

        /// <summary>Runs the main loop on the calling thread until Quit.</summary>
        public static void Loop()
        {
            PrepareMainLooper();
            Main._quit = false;
            while (!Main._quit)
            {
                if (!Main.RunOne(out var wait))
                    Main.Wait(wait);
            }
        }

        public void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Stand-in-only, for the host and tests: runs on the calling thread (the main thread) all work that
        /// is due, and what that work posts, until none is left. Work delayed into the future stays queued.
        /// </summary>
        public static void RunUntilIdle()
        {
            PrepareMainLooper();
            while (Main.RunOne(out _))
            {
            }
        }

        /// <summary>
        /// Stand-in-only, for the host and tests: runs the loop on the calling thread, including delayed work
        /// and work posted from other threads (an awaited HTTP answer), until the condition holds or the
        /// timeout passes. Returns whether the condition holds.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            PrepareMainLooper();
            var end = Main._clock.Elapsed + timeout;
            while (true)
            {
                while (Main.RunOne(out _))
                {
                    if (condition())
                        return true;
                }
                if (condition())
                    return true;
                var left = end - Main._clock.Elapsed;
                if (left <= TimeSpan.Zero)
                    return false;
                Main.Wait(Math.Min((long)left.TotalMilliseconds + 1, 20));
            }
        }

        /// <summary>Stand-in-only: runs the loop for the given time (delayed work included).</summary>
        public static void RunFor(TimeSpan time) => RunUntil(() => false, time);

        internal void Post(Action action, long delayMillis = 0, object token = null)
        {
            lock (_lock)
            {
                _queue.Add((_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), _seq++, token, action));
                Monitor.PulseAll(_lock);
            }
        }

        internal void PostAtFront(Action action)
        {
            lock (_lock)
            {
                _queue.Insert(0, (long.MinValue, _seq++, null, action));
                Monitor.PulseAll(_lock);
            }
        }

        internal void Remove(Func<Action, object, bool> match)
        {
            lock (_lock)
                _queue.RemoveAll(item => match(item.action, item.token));
        }

        /// <summary>Runs the first due item; when none is due, says how long to wait for the next (-1: none queued).</summary>
        private bool RunOne(out long waitMillis)
        {
            Action action = null;
            lock (_lock)
            {
                waitMillis = -1;
                var now = _clock.ElapsedMilliseconds;
                var best = -1;
                for (var i = 0; i < _queue.Count; i++)
                {
                    if (best < 0 || _queue[i].due < _queue[best].due || (_queue[i].due == _queue[best].due && _queue[i].seq < _queue[best].seq))
                        best = i;
                }
                if (best >= 0)
                {
                    if (_queue[best].due <= now)
                    {
                        action = _queue[best].action;
                        _queue.RemoveAt(best);
                    }
                    else
                    {
                        waitMillis = _queue[best].due - now;
                    }
                }
            }
            if (action == null)
                return false;
            action();
            return true;
        }

        private void Wait(long millis)
        {
            lock (_lock)
            {
                if (_quit)
                    return;
                // Work posted since RunOne looked (delayed work too) sets how long to wait.
                var now = _clock.ElapsedMilliseconds;
                long? next = millis < 0 ? null : millis;
                foreach (var item in _queue)
                    next = Math.Min(next ?? long.MaxValue, item.due - now);
                if (next <= 0)
                    return;
                Monitor.Wait(_lock, next == null ? Timeout.Infinite : (int)Math.Min(next.Value, int.MaxValue));
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper) => _looper = looper;

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                System.Exception error = null;
                _looper.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (System.Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
                if (error != null)
                    throw error;
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
