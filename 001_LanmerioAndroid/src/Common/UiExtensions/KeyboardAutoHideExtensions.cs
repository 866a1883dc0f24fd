/*
 * Extension methods that show, hide or toggle the soft keyboard through InputMethodManager, plus
 * two ways to drop focus and hide the keyboard when the user taps outside given views. Both tap
 * variants reuse the window's WindowCallbackInterceptor and install one only when the window
 * callback isn't already one. They handle BeforeDispatchTouchEvent before the touch reaches the
 * window's original callback. The first variant removes its handler and observer on the owner's
 * OnDestroy. The second hands its unsubscription to DisposableDelegate and AutoDisposeOnDestroy
 * with the lifecycle owner.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using EBind;
using System;
using System.Linq;

namespace Lanmerio.Android.Common.UiExtensions;

public static class KeyboardAutoHideExtensions
{
    public static void HideKeyboardOnTouchOutside(this Window window, View view, ILifecycleOwner lifecycleOwner, params View[] exceptions)
    {
        // Reusing an existing interceptor keeps every subscriber on one wrapper instead of
        // stacking a new wrapper around the previous one.
        var windowCallbackInterceptor = window.Callback as WindowCallbackInterceptor ?? WindowCallbackInterceptor.Setup(window);
        windowCallbackInterceptor.BeforeDispatchTouchEvent += OnBeforeDispatchTouchEvent;

        LifecycleEventObserver observer = new();
        observer.StateChanged += OnLifecycleOwnerStateChanged;
        lifecycleOwner.Lifecycle.AddObserver(observer);

        return;

        // The local functions capture view, exceptions, the interceptor and the observer, so the
        // same delegate instance that was added can be removed here.
        void OnLifecycleOwnerStateChanged(ILifecycleOwner s, Lifecycle.Event e)
        {
            if (e != Lifecycle.Event.OnDestroy)
            {
                return;
            }

            //unsubscribe event and observer on lifecycle destroy event (to prevent memory leak)
            windowCallbackInterceptor.BeforeDispatchTouchEvent -= OnBeforeDispatchTouchEvent;
            s.Lifecycle.RemoveObserver(observer);
        }

        void OnBeforeDispatchTouchEvent(object? sender, MotionEvent ev)
        {
            // Only a finger lift counts as a tap, and only while the view has focus. RawX and RawY
            // are screen coordinates and are compared with ScreenVisibleRect.
            if (ev.Action != MotionEventActions.Up || !view.HasFocus)
            {
                return;
            }

            var touchX = (int) ev.RawX;
            var touchY = (int) ev.RawY;

            // Skip tapping on smth inside view
            if (view.ScreenVisibleRect().Contains(touchX, touchY))
            {
                return;
            }

            // Skip tapping on smth in exceptions
            if (exceptions is not null && exceptions.Select(v => v.ScreenVisibleRect()).Any(r => r.Contains(touchX, touchY)))
            {
                return;
            }

            view.ClearFocus();
            ((InputMethodManager) view.Context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(view.WindowToken, 0);
        }
    }

    public static void HideKeyboardOnTouchOutside(this Window window, ILifecycleOwner lifecycleOwner, params View[] views)
    {
        var windowCallbackInterceptor = window.Callback as WindowCallbackInterceptor ?? WindowCallbackInterceptor.Setup(window);
        windowCallbackInterceptor.BeforeDispatchTouchEvent += new DisposableDelegate<EventHandler<MotionEvent>>((sender, ev) =>
        {
            // Each focused view is checked on its own, so a tap inside one view skips only that
            // view, and this overload has no exception list.
            foreach (var v in views)
            {
                if (ev.Action == MotionEventActions.Up && v.HasFocus)
                {
                    var touchX = (int) ev.RawX;
                    var touchY = (int) ev.RawY;

                    // Skip tapping on smth inside view
                    if (v.ScreenVisibleRect().Contains(touchX, touchY))
                    {
                        continue;
                    }

                    v.ClearFocus();
                    ((InputMethodManager) v.Context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(v.WindowToken, 0);
                }
            }

        }, handler =>
        {
            // This unsubscribe callback is given to DisposableDelegate, and AutoDisposeOnDestroy
            // receives the lifecycle owner.
            windowCallbackInterceptor.BeforeDispatchTouchEvent -= handler;
        }).AutoDisposeOnDestroy(lifecycleOwner);
    }

    #region HideKeyboard

    /// <summary>
    /// The ?. skips the call when FromContext yields no manager; the view only supplies the window
    /// token.
    /// </summary>
    public static void HideKeyboard(this View view, Context? context)
    {
        InputMethodManager
            .FromContext(context)
            ?.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
    }

    public static void HideKeyboard(this Context? context, params View[] views)
    {
        var inputManager = InputMethodManager.FromContext(context);
        foreach (var t in views)
        {
            inputManager?.HideSoftInputFromWindow(t.WindowToken, HideSoftInputFlags.None);
        }
    }

    public static void ShowKeyboard(this View? view, Context? context)
    {
        var inputManager = InputMethodManager.FromContext(context);
        // Focus is requested before the null check, so the view gains focus even without an input
        // manager. The toggle shows the keyboard implicitly and hides only a keyboard that was
        // shown implicitly.
        view.RequestFocus();
        
        if (inputManager is null)
        {
            return;
        }

        inputManager.ToggleSoftInputFromWindow(view.WindowToken, ShowSoftInputFlags.Implicit, HideSoftInputFlags.ImplicitOnly);
    }

    public static void ShowKeyboardForced(this View? view, ShowFlags flags = ShowFlags.Implicit)
    {
        view.RequestFocus();
        // The using declaration disposes the manager wrapper once ShowSoftInput returns.
        using var inputManager = InputMethodManager.FromContext(view.Context);
        inputManager.ShowSoftInput(view, flags);
    }

    /// <summary>
    /// Toggles through the activity's input method service without any window token.
    /// </summary>
    public static void ToggleKeyboard(this View? view, FragmentActivity? activity)
        =>
        ((InputMethodManager) activity.GetSystemService(Context.InputMethodService))
        .ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.None);

    public static void HideKeyboardInDialog(this Dialog dialog)
    {
        // Only the dialog's currently focused view supplies a token; with nothing focused, no
        // keyboard is hidden.
        var focusedView = dialog.CurrentFocus;
        if (focusedView is not null)
        {
            InputMethodManager.FromContext(dialog.Context).HideSoftInputFromWindow(focusedView.WindowToken, HideSoftInputFlags.None);
        }
    }
    #endregion
}
