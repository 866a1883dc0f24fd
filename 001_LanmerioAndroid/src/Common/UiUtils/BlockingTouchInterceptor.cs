/*
 * Keeps each touch on its view: blocks parent interception, passes the event to the view's own
 * OnTouchEvent and reports it consumed.
 */
using System;
using Android.Views;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Common.UiUtils
{
    public class BlockingTouchInterceptor : Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            v.Parent?.RequestDisallowInterceptTouchEvent(true);
            v.OnTouchEvent(e);
            return true;
        }
    }
}
