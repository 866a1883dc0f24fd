/*
 * Wraps a delegate as a Java touch listener and returns the delegate's result to say whether the
 * touch was consumed.
 */
using Android.Views;
using Java.Lang;
using System;
using static Java.Lang.Thread;

namespace Lanmerio.Android.Common.UiUtils;

class ViewOnTouchListener : Java.Lang.Object, View.IOnTouchListener
{
    Func<View, MotionEvent, bool> _callback;

    public ViewOnTouchListener(Func<View, MotionEvent, bool> callback)
    {
        _callback = callback;
    }

    public bool OnTouch(View v, MotionEvent e)
    {
        return _callback(v, e);
    }
}
