/*
 * A FrameLayout that lets several touch listeners observe every touch dispatched to it or its
 * children. DispatchTouchEvent calls each registered listener in order, ignores their return
 * values and then dispatches normally, so listeners can watch events but never consume them.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace Lanmerio.Android.Common.UiUtils;

/// <summary>
/// Register gives the Java class the name helper.TouchListenerViewGroup, which is the name layout
/// XML must use.
/// </summary>
[Register("helper.TouchListenerViewGroup")]
public class TouchListenerViewGroup : FrameLayout
{
    readonly List<IOnTouchListener> _touchListeners = new List<IOnTouchListener>();

    public TouchListenerViewGroup(Context context) : base(context)
    {
    }

    public TouchListenerViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public TouchListenerViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    public TouchListenerViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
    }

    /// <summary>
    /// Used by the Android binding to create a managed wrapper for an existing Java object.
    /// </summary>
    protected TouchListenerViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public void AddTouchListener(IOnTouchListener listener)
    {
        _touchListeners.Add(listener);
    }

    public void RemoveTouchListener(IOnTouchListener listener)
    {
        _touchListeners.Remove(listener);
    }

    public override bool DispatchTouchEvent(MotionEvent? e)
    {
        _touchListeners.ForEach(listener => listener.OnTouch(this, e));
        return base.DispatchTouchEvent(e);
    }
}
