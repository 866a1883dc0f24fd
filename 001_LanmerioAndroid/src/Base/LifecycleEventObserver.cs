using Java.Lang;
using AndroidX.Lifecycle;
using System;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Слушатель событий жизненного цикла
    /// </summary>
    public class LifecycleEventObserver : Java.Lang.Object, ILifecycleEventObserver
    {
        /// <summary>
        /// Событие срабатывает при любом событии жизненного цикла
        /// </summary>
        public event Action<ILifecycleOwner, Lifecycle.Event> StateChanged = (_, _) => { };

        /// <summary>
        /// Вызывается при изменении состояния жизненного цикла
        /// </summary>
        public void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e)
        {
            // The no-op default handler means raising the event never fails when nobody is
            // subscribed.
            StateChanged(source, e);
        }
    }
}
