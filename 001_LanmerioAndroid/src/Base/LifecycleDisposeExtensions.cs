using System;
using System.Linq;
using System.Collections.Generic;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Автоматическое освобождение ресурсов в соответствии с жизненным циклом объекта
    /// </summary>
    public static class LifecycleDisposeExtensions
    {
        /// <summary>
        /// Автоматически освобождает ресурс при заданном событии жизненного цикла
        /// </summary>
        public static T AutoDispose<T>(this T self, ILifecycleOwner lifecycleOwner, Lifecycle.Event disposeEvent) where T : IDisposable
        {
            // Each call adds its own observer, which removes itself after the first matching
            // event. Events other than disposeEvent are ignored.
            var observer = new LifecycleEventObserver();
            observer.StateChanged += (s, e) =>
            {
                if (e == disposeEvent)
                {
                    self.Dispose();
                    s.Lifecycle.RemoveObserver(observer);
                }
            };
            lifecycleOwner.Lifecycle.AddObserver(observer);
            return self;
        }
        
        /// <summary>
        /// Without an event the resource is released on <see cref="Lifecycle.Event.OnDestroy"/>.
        /// </summary>
        public static T AutoDispose<T>(this T self, ILifecycleOwner lifecycleOwner) where T : IDisposable
        {
            return self.AutoDispose(lifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        /// <summary>
        /// Автоматически освобождает ресурс при событии <see cref="Lifecycle.Event.OnDestroy"/>
        /// </summary>
        public static T AutoDisposeOnDestroy<T>(this T self, ILifecycleOwner lifecycleOwner) where T : IDisposable
        {
            self.AutoDispose(lifecycleOwner, Lifecycle.Event.OnDestroy);
            return self;
        }

        /// <summary>
        /// Автоматически освобождает ресурса при событии <see cref="Lifecycle.Event.OnDestroy"/>
        /// </summary>
        public static T AutoDisposeAllOnDestroy<T>(this T self, ILifecycleOwner lifecycleOwner)
            where T : IEnumerable<IDisposable>
        {
            return self.AutoDisposeAll(lifecycleOwner, Lifecycle.Event.OnDestroy);
        }
        
        /// <summary>
        /// Автоматически освобождает ресурса при заданном событии жизненного цикла
        /// </summary>
        public static T AutoDisposeAll<T>(this T self, ILifecycleOwner lifecycleOwner, Lifecycle.Event disposeEvent)
            where T : IEnumerable<IDisposable>
        {
            // An empty sequence registers no observer. The sequence is enumerated again when
            // disposing, so a lazy sequence can give different items than it did at this check.
            if (self.Count() <= 0)
            {
                return self;
            }
            
            var observer = new LifecycleEventObserver();
            observer.StateChanged += (s, e) =>
            {
                if (e == disposeEvent)
                {
                    foreach (var disposable in self)
                    {
                        disposable.Dispose();
                    }

                    s.Lifecycle.RemoveObserver(observer);
                }
            };
            lifecycleOwner.Lifecycle.AddObserver(observer);
            return self;
        }
    }
}
