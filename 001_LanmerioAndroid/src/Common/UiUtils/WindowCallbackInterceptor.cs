/*
 * Wraps a Window's existing callback so code can observe touch events before the window handles
 * them. Setup captures the current callback, installs the interceptor in its place and returns it.
 * Each ICallback method then forwards to the captured callback, and DispatchTouchEvent raises
 * BeforeDispatchTouchEvent first. When no callback was captured, the dispatch methods fall back to
 * the window's SuperDispatch methods and the rest return a fixed default.
 */
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using System;
using System.Runtime.Versioning;

namespace Lanmerio.Android.Common.UiUtils;

public class WindowCallbackInterceptor : Java.Lang.Object, Window.ICallback
{
    private readonly Window _window;
    /// <summary>
    /// Captured once in the constructor; a callback assigned to the window later is not wrapped and
    /// takes the interceptor's place.
    /// </summary>
    private readonly Window.ICallback _wrappedCallback;

    public event EventHandler<MotionEvent> BeforeDispatchTouchEvent;

    public WindowCallbackInterceptor(Window window)
    {
        _window = window;
        _wrappedCallback = window.Callback;
    }

    /// <summary>
    /// Calling Setup twice wraps the first interceptor in a second one, so callers first check
    /// whether window.Callback is already an interceptor.
    /// </summary>
    public static WindowCallbackInterceptor Setup(Window window)
    {
        var interceptor = new WindowCallbackInterceptor(window);
        window.Callback = interceptor;
        return interceptor;
    }

    public bool DispatchGenericMotionEvent(MotionEvent e)
    {
        return _wrappedCallback != null
            ? _wrappedCallback.DispatchGenericMotionEvent(e)
            : _window.SuperDispatchGenericMotionEvent(e);
    }

    public bool DispatchKeyEvent(KeyEvent e)
    {
        return _wrappedCallback != null
            ? _wrappedCallback.DispatchKeyEvent(e)
            : _window.SuperDispatchKeyEvent(e);
    }

    public bool DispatchKeyShortcutEvent(KeyEvent e)
    {
        return _wrappedCallback != null
            ? _wrappedCallback.DispatchKeyShortcutEvent(e)
            : _window.SuperDispatchKeyShortcutEvent(e);
    }

    public bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e)
    {
        // Without a wrapped callback, this reports that no accessibility text was added.
        return _wrappedCallback != null && _wrappedCallback.DispatchPopulateAccessibilityEvent(e);
    }

    public bool DispatchTouchEvent(MotionEvent e)
    {
        // Subscribers run synchronously before dispatch and cannot consume the event; the wrapped
        // callback's result is still what gets returned.
        BeforeDispatchTouchEvent?.Invoke(this, e);

        return _wrappedCallback != null
            ? _wrappedCallback.DispatchTouchEvent(e)
            : _window.SuperDispatchTouchEvent(e);
    }

    public bool DispatchTrackballEvent(MotionEvent e)
    {
        return _wrappedCallback != null
            ? _wrappedCallback.DispatchTrackballEvent(e)
            : _window.SuperDispatchTrackballEvent(e);
    }

    public void OnActionModeFinished(ActionMode mode)
    {
        _wrappedCallback?.OnActionModeFinished(mode);
    }

    public void OnActionModeStarted(ActionMode mode)
    {
        _wrappedCallback?.OnActionModeStarted(mode);
    }

    public void OnAttachedToWindow()
    {
        _wrappedCallback?.OnAttachedToWindow();
    }

    public void OnContentChanged()
    {
        _wrappedCallback?.OnContentChanged();
    }

    public bool OnCreatePanelMenu(int featureId, IMenu menu)
    {
        // This and the other menu and panel queries return true when nothing is wrapped, letting
        // the panel or menu proceed.
        return _wrappedCallback == null || _wrappedCallback.OnCreatePanelMenu(featureId, menu);
    }

    public View OnCreatePanelView(int featureId)
    {
        // Returns null without a wrapped callback, which leaves the window to build its default
        // panel view.
        return _wrappedCallback?.OnCreatePanelView(featureId);
    }

    public void OnDetachedFromWindow()
    {
        _wrappedCallback?.OnDetachedFromWindow();
    }

    public bool OnMenuItemSelected(int featureId, IMenuItem item)
    {
        return _wrappedCallback == null || _wrappedCallback.OnMenuItemSelected(featureId, item);
    }

    public bool OnMenuOpened(int featureId, IMenu menu)
    {
        return _wrappedCallback == null || _wrappedCallback.OnMenuOpened(featureId, menu);
    }

    public void OnPanelClosed(int featureId, IMenu menu)
    {
        _wrappedCallback?.OnPanelClosed(featureId, menu);
    }

    public bool OnPreparePanel(int featureId, View view, IMenu menu)
    {
        return _wrappedCallback == null || _wrappedCallback.OnPreparePanel(featureId, view, menu);
    }

    public bool OnSearchRequested()
    {
        return _wrappedCallback == null || _wrappedCallback.OnSearchRequested();
    }

    /// <summary>
    /// The SearchEvent overload exists from API level 23, hence the platform attribute.
    /// </summary>
    [SupportedOSPlatform("android23.0")]
    public bool OnSearchRequested(SearchEvent searchEvent)
    {
        return _wrappedCallback == null || _wrappedCallback.OnSearchRequested(searchEvent);
    }

    public void OnWindowAttributesChanged(WindowManagerLayoutParams attrs)
    {
        _wrappedCallback?.OnWindowAttributesChanged(attrs);
    }

    public void OnWindowFocusChanged(bool hasFocus)
    {
        _wrappedCallback?.OnWindowFocusChanged(hasFocus);
    }

    public ActionMode OnWindowStartingActionMode(ActionMode.ICallback callback)
    {
        // A null result tells the window to create the action mode itself.
        return _wrappedCallback?.OnWindowStartingActionMode(callback);
    }

    public ActionMode OnWindowStartingActionMode(ActionMode.ICallback callback, [GeneratedEnum] ActionModeType type)
    {
        return _wrappedCallback?.OnWindowStartingActionMode(callback, type);
    }
}
