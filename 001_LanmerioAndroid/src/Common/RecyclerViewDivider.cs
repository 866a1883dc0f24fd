/*
 * Item decoration that reserves Offset pixels to the right of and below every item; the left and
 * top offsets are not set.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Common
{
    public class RecyclerViewDivider : RecyclerView.ItemDecoration
    {
        public int Offset { get; set; }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            outRect.Right = outRect.Bottom = Offset;
        }
    }
}
