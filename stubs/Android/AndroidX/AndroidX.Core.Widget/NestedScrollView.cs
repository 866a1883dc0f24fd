// Stand-in for the Android host (AndroidX Core: androidx.core.widget.NestedScrollView), a vertically
// scrolling FrameLayout. There is no screen: scrolling moves ScrollY (clamped to the content below the
// view's own height) and reports it through ScrollChange and the scroll-change listener.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.Widget
{
    /// <summary>
    /// Every scroll lands at once, with no animation, unlike NestedScrollView, which animates
    /// SmoothScrollTo, FullScroll and Fling.
    /// </summary>
    [Register("androidx/core/widget/NestedScrollView")]
    public class NestedScrollView : FrameLayout
    {
        private IOnScrollChangeListener _onScrollChangeListener;

        public NestedScrollView(Context context) : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public void SetOnScrollChangeListener(IOnScrollChangeListener listener) => _onScrollChangeListener = listener;

        public virtual int ComputeVerticalScrollRange() => ChildCount == 0 ? Height - PaddingBottom - PaddingTop : GetChildAt(0).Bottom;

        private int MaxScrollY => Math.Max(0, ComputeVerticalScrollRange() - (Height - PaddingBottom - PaddingTop));

        public void SmoothScrollTo(int x, int y) => ScrollTo(x, Math.Clamp(y, 0, MaxScrollY));

        public virtual void Fling(int velocityY)
        {
            // Only the sign of the velocity counts: a positive value goes to the bottom and
            // anything else to the top, unlike NestedScrollView, which decelerates from the
            // velocity.
            ScrollTo(ScrollX, velocityY > 0 ? MaxScrollY : 0);
        }

        public bool FullScroll(int direction)
        {
            // Any direction but Down goes to the top.
            var y = direction == (int)FocusSearchDirection.Down ? MaxScrollY : 0;
            var moved = y != ScrollY;
            ScrollTo(ScrollX, y);
            return moved;
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            _onScrollChangeListener?.OnScrollChange(this, l, t, oldl, oldt);
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, l, t, oldl, oldt));
        }

        [Register("androidx/core/widget/NestedScrollView$OnScrollChangeListener")]
        public interface IOnScrollChangeListener : IJavaObject
        {
            void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                V = v;
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public NestedScrollView V { get; }

            public int ScrollX { get; }

            public int ScrollY { get; }

            public int OldScrollX { get; }

            public int OldScrollY { get; }
        }
    }
}
