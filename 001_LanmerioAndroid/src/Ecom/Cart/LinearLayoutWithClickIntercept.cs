using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Lanmerio.Android.Ecom.Cart
{
    /// <summary>
    /// Tells of every touch that starts anywhere inside it, before its children handle it.
    /// </summary>
    public class LinearLayoutWithClickIntercept : LinearLayout
    {
        public LinearLayoutWithClickIntercept(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event Action<MotionEvent> ClickIntercepted;

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.ActionMasked == MotionEventActions.Down)
                ClickIntercepted?.Invoke(ev);

            return base.OnInterceptTouchEvent(ev);
        }
    }
}
