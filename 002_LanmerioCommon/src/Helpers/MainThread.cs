using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace Lanmerio.Common.Helpers
{
    /// <summary>
    /// The app's main (UI) thread as an Rx scheduler, for ObserveOn: work comes on a later turn of the main
    /// loop, also when scheduled from the main thread, as on an Android Handler.
    /// </summary>
    public static class MainThread
    {
        public static IScheduler Scheduler { get; } = new MainThreadScheduler();

        private sealed class MainThreadScheduler : LocalScheduler
        {
            public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                var work = new SingleAssignmentDisposable();

                void Run()
                {
                    if (!work.IsDisposed)
                    {
                        work.Disposable = action(this, state);
                    }
                }

                var timer = DefaultScheduler.Instance.Schedule(dueTime, () => Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(Run));
                return new CompositeDisposable(timer, work);
            }
        }
    }
}
