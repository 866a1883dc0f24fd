// Stand-in for the SwipeLayout library (com.zerobranch.layout.SwipeLayout): a row whose content the user
// swipes aside to uncover its actions. There is no finger here: it stays closed unless the stand-in-only
// Open is called, and Close closes it.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Com.Zerobranch.Layout
{
    [Register("com/zerobranch/layout/SwipeLayout")]
    public class SwipeLayout : FrameLayout
    {
        public SwipeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SwipeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool IsClosed { get; private set; } = true;

        /// <summary>Stand-in-only: the user's swipe that uncovers the actions.</summary>
        public void Open() => IsClosed = false;

        public void Close() => IsClosed = true;
    }
}
