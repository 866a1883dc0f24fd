/*
 * Gives every item the same margin on all four sides, half of each requested dp gap, so
 * neighbouring items end up a full gap apart.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Common.UiUtils
{
    public class EvenSpacesItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly int _verticalSpaceInPx;
        private readonly int _horizontalSpaceInPx;

        public EvenSpacesItemDecoration(int verticalSpaceInDp, int horizontalSpaceInDp)
        {
            // Halving after conversion truncates: a 15 px result gives 7 px per side and a 14 px
            // gap, and the list's outer edges get only the half.
            _verticalSpaceInPx = Converter.DpToPx(verticalSpaceInDp) / 2;
            _horizontalSpaceInPx = Converter.DpToPx(horizontalSpaceInDp) / 2;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            outRect.Right = _horizontalSpaceInPx;
            outRect.Left = _horizontalSpaceInPx;
            outRect.Bottom = _verticalSpaceInPx;
            outRect.Top = _verticalSpaceInPx;
        }
    }
}
