/*
 * Pads RecyclerView items: every item gets Offset pixels on its right, and only the item at
 * adapter position 0 also gets MarginStart pixels on its left.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Ecom.Cart
{
    public class DeliveryDateDivider : RecyclerView.ItemDecoration
    {
        public int MarginStart { get; set; }
        public int Offset { get; set; }

        public override void GetItemOffsets(Rect outRect, global::Android.Views.View view, RecyclerView parent, RecyclerView.State state)
        {
            if (parent.GetChildAdapterPosition(view) == 0)
            {
                outRect.Left = MarginStart;
            }

            outRect.Right = Offset;
        }
    }
}
