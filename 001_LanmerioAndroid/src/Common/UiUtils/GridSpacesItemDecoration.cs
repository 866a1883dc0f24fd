/*
 * Spacing for GridLayoutManager lists: each item gets half the requested space on every side, plus
 * an extra side margin on one horizontal side chosen by position parity. An optional delegate can
 * exclude positions, and other layout managers get only the base offsets.
 */
using System;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Common.UiUtils
{
    public class GridSpacesItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly int _spaceInPx;
        private readonly int _marginsInPx;
        private readonly Func<int, bool> _applySpaceDelegate;
        private readonly bool _setUpWithBanners;

        public GridSpacesItemDecoration(int spaceInDp, int sideMarginsDp = 0, Func<int, bool> applySpaceDelegate = null, bool setUpWithBanners = false)
        {
            _spaceInPx = Converter.DpToPx(spaceInDp) / 2;
            _marginsInPx = Converter.DpToPx(sideMarginsDp);
            _applySpaceDelegate = applySpaceDelegate;
            _setUpWithBanners = setUpWithBanners;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            var position = parent.GetChildAdapterPosition(view);

            // A delegate returning false leaves the item with the base offsets.
            if (_applySpaceDelegate != null && !_applySpaceDelegate(position))
            {
                return;
            }

            if (parent.GetLayoutManager() is GridLayoutManager)
            {
                if (_setUpWithBanners)
                {
                    // Shifting by one flips the parity, so each item swaps the side that gets the
                    // margin.
                    position++;
                }

                // Example: if DpToPx(16) is 32 and the margin is 20 px, an even position gets left
                // 16 and right 36, and an odd one gets left 36 and right 16.
                if (position % 2 == 0)
                {
                    outRect.Right = _spaceInPx + _marginsInPx;
                    outRect.Left = _spaceInPx;
                }
                else
                {
                    outRect.Left = _spaceInPx + _marginsInPx;
                    outRect.Right = _spaceInPx;
                }

                outRect.Bottom = _spaceInPx;
                outRect.Top = _spaceInPx;
            }
        }
    }
}
