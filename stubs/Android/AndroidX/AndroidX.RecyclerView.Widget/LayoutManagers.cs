// Stand-in for the Android host (AndroidX RecyclerView): the stock layout managers (all items laid out;
// the first and last visible positions are the first and last items), the item animators, and
// LinearSmoothScroller.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/LinearLayoutManager")]
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        /// <summary>
        /// The attributes are ignored in this stub, so orientation and reverse layout stay at their
        /// defaults; AndroidX reads them from the attribute set.
        /// </summary>
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
        }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Orientation { get; set; } = Vertical;

        public bool ReverseLayout { get; set; }

        /// <summary>Stand-in-only: the position last scrolled to.</summary>
        public int ScrolledToPosition { get; private set; } = RecyclerView.NoPosition;

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams() =>
            new RecyclerView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        public override bool CanScrollHorizontally() => Orientation == Horizontal;

        public override bool CanScrollVertically() => Orientation == Vertical;

        /// <summary>
        /// Only records the position here; AndroidX also requests a new layout that brings the item
        /// into view.
        /// </summary>
        public override void ScrollToPosition(int position) => ScrolledToPosition = position;

        public int FindFirstVisibleItemPosition() => ChildCount > 0 ? GetPosition(GetChildAt(0)) : RecyclerView.NoPosition;

        public int FindLastVisibleItemPosition() => ChildCount > 0 ? GetPosition(GetChildAt(ChildCount - 1)) : RecyclerView.NoPosition;

        /// <summary>
        /// In this stub every laid-out item counts as completely visible; AndroidX returns the last
        /// child whose whole bounds fit inside the list.
        /// </summary>
        public int FindLastCompletelyVisibleItemPosition() => FindLastVisibleItemPosition();
    }

    [Register("androidx/recyclerview/widget/GridLayoutManager")]
    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) => SpanCount = spanCount;

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) => SpanCount = spanCount;

        public GridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SpanCount { get; set; } = 1;

        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => _lookup = spanSizeLookup ?? new DefaultSpanSizeLookup();

        private SpanSizeLookup _lookup = new DefaultSpanSizeLookup();

        [Register("androidx/recyclerview/widget/GridLayoutManager$SpanSizeLookup")]
        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }

        [Register("androidx/recyclerview/widget/GridLayoutManager$DefaultSpanSizeLookup")]
        public sealed class DefaultSpanSizeLookup : SpanSizeLookup
        {
            public override int GetSpanSize(int position) => 1;
        }
    }

    [Register("androidx/recyclerview/widget/SimpleItemAnimator")]
    public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
    }

    [Register("androidx/recyclerview/widget/DefaultItemAnimator")]
    public class DefaultItemAnimator : SimpleItemAnimator
    {
    }

    [Register("androidx/recyclerview/widget/LinearSmoothScroller")]
    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public const int SnapToStart = -1;
        public const int SnapToAny = 0;

        public LinearSmoothScroller(Context context)
        {
        }

        protected virtual int VerticalSnapPreference => SnapToAny;

        public virtual PointF ComputeScrollVectorForPosition(int targetPosition) => null;
    }

    [Register("androidx/recyclerview/widget/PagerSnapHelper")]
    public class PagerSnapHelper : Java.Lang.Object
    {
    }

    [Register("androidx/recyclerview/widget/LinearSnapHelper")]
    public class LinearSnapHelper : Java.Lang.Object
    {
    }
}
