/*
 * Wraps view events (clicks, focus changes and switch checked changes) as observables. Each
 * subscription attaches its own handler and detaches it on dispose, so no handler is attached
 * before someone subscribes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace Lanmerio.Android.Extensions {
    public static class RxExtensions {
        /// <summary>
        /// Click is a plain EventHandler, so the delegate type has to be given explicitly as well
        /// as the args type.
        /// </summary>
        public static IObservable<EventPattern<EventArgs>> RxClick(this View view) =>
            Observable
                .FromEventPattern<EventHandler, EventArgs>(
                    handler => view.Click += handler,
                    handler => view.Click -= handler
                );

        public static IObservable<EventPattern<View.FocusChangeEventArgs>> RxFocusChange(this View view) =>
            Observable.FromEventPattern<View.FocusChangeEventArgs>(
                handler => view.FocusChange += handler,
                handler => view.FocusChange -= handler
            );

        public static IObservable<EventPattern<global::Android.Widget.CompoundButton.CheckedChangeEventArgs>> RxValueChanged(this SwitchCompat switcher)
            => Observable.FromEventPattern<global::Android.Widget.CompoundButton.CheckedChangeEventArgs>(
                h => switcher.CheckedChange += h,
                h => switcher.CheckedChange -= h);
    }
}
