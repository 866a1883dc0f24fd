/*
 * Item decoration that puts a divider under each item, chosen per adapter position by a delegate
 * that returns either a Drawable or a View. GetBottomOffset reserves room equal to the divider
 * height, and for View dividers it measures and lays them out first so their Height is known.
 * OnDraw then paints each divider at the bottom edge of its item, rendering View dividers through
 * a bitmap. Any other divider type throws NotSupportedException. With SkipLastItem set, the last
 * item gets no offset and the draw loop omits the last attached child.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using Math = System.Math;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Common.UiUtils
{
    public class FlexibleDividerItemDecoration : VerticalSpaceItemDecoration
    {
        private readonly Func<int, Object> _getDividerByPosition;

        public FlexibleDividerItemDecoration(Func<int, Object> getDividerByPosition, bool skipLastItem = true)
            : base(0, skipLastItem)
        {
            _getDividerByPosition = getDividerByPosition;
        }

        protected override int GetBottomOffset(RecyclerView parent, View currentView)
        {
            if (SkipLastItem && IsLastItem(parent, currentView))
                return 0;
            var divider = GetDividerForView(parent, currentView);
            if (divider is View dividerView)
                LayoutDividerView(parent, dividerView);
            return GetDividerHeight(divider);
        }

        private static void LayoutDividerView(RecyclerView parent, View dividerView)
        {
            // Width is fixed to the RecyclerView's width and height is left unspecified, so the
            // view takes its natural height.
            dividerView.Measure(View.MeasureSpec.MakeMeasureSpec(parent.Width, MeasureSpecMode.Exactly),
                View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            dividerView.Layout(0, 0, dividerView.MeasuredWidth, dividerView.MeasuredHeight);
        }

        public override void OnDraw(Canvas c, RecyclerView recycler, RecyclerView.State state)
        {
            // Only attached children are visited, so dividers are drawn just for items on screen.
            var childCount = SkipLastItem ? recycler.ChildCount - 1 : recycler.ChildCount;
            for (var i = 0; i < childCount; i++)
            {
                var child = recycler.GetChildAt(i);
                var divider = _getDividerByPosition(recycler.GetChildAdapterPosition(child));
                switch (divider)
                {
                    case Drawable dividerDrawable:
                        // The drawable spans the full width, from the item's bottom edge down by
                        // its intrinsic height.
                        dividerDrawable.SetBounds(0, child.Bottom, recycler.Width, child.Bottom + GetDividerHeight(dividerDrawable));
                        dividerDrawable.Draw(c);
                        break;
                    case View dividerView:
                        // A new bitmap and Paint are created for each View divider on every draw
                        // pass.
                        c.DrawBitmap(PrepareDividerView(recycler, dividerView), 0f, child.Bottom, new Paint());
                        break;
                    default:
                        throw new NotSupportedException("dead code");
                }
            }
        }

        /// <summary>
        /// The delegate receives RecyclerView's adapter position for the view, which is -1 when the
        /// view has none.
        /// </summary>
        private Object GetDividerForView(RecyclerView recycler, View currentView) =>
            _getDividerByPosition(recycler.GetChildAdapterPosition(currentView));

        private static int GetDividerHeight(Object divider)
        {
            switch (divider)
            {
                case Drawable drawable:
                    return GetDividerHeight(drawable);
                case View view:
                    return GetDividerHeight(view);
                default:
                    throw new NotSupportedException("dead code");
            }
        }

        private static int GetDividerHeight(Drawable drawable) => drawable.IntrinsicHeight;

        private static int GetDividerHeight(View view) => view.Height;

        private static Bitmap PrepareDividerView(RecyclerView parent, View dividerView)
        {
            dividerView.Measure(View.MeasureSpec.MakeMeasureSpec(parent.Width, MeasureSpecMode.Exactly),
                View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            dividerView.Layout(0, 0, dividerView.MeasuredWidth, dividerView.MeasuredHeight);
            // An ARGB_8888 bitmap of parent width by measured height; the null checks turn a null
            // Java return into a labelled NullReferenceException.
            var res = Bitmap.CreateBitmap(parent.Width, GetDividerHeight(dividerView), Bitmap.Config.Argb8888 ?? throw new NullReferenceException("Argb8888"))
                ?? throw new NullReferenceException("Bitmap");
            dividerView.Draw(new Canvas(res));
            return res;
        }
    }
}
