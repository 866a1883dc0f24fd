/*
 * Item decoration for horizontal lists. It puts a start gap before the first item, an end gap
 * after the last item and a fixed gap after every other item, each converted from dp to px once in
 * the constructor.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using System;

namespace Lanmerio.Android.Common.UiUtils;

class HorizontalSpaceItemDecoration : RecyclerView.ItemDecoration
{
    readonly int _spaceInPx;
    readonly int _startSpaceInPx;
    readonly int _endSpaceInPx;

    public HorizontalSpaceItemDecoration(int spaceInDp, int startSpaceInDp, int endSpaceInDp)
    {
        _spaceInPx = Converter.DpToPx(spaceInDp);
        _endSpaceInPx = Converter.DpToPx(endSpaceInDp);
        _startSpaceInPx = Converter.DpToPx(startSpaceInDp);
    }

    #region Overridden methods

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        // A single item is both first and last, so it gets the start gap on its left and the end
        // gap on its right.
        if (IsFirstItem(parent, view))
        {
            outRect.Left = _startSpaceInPx;
        }

        if (IsLastItem(parent, view))
        {
            outRect.Right = _endSpaceInPx;
        }
        else
        {
            outRect.Right = _spaceInPx;
        }
    }

    #endregion

    #region Protected methods

    protected static bool IsLastItem(RecyclerView parent, View currentView)
        => parent.GetChildAdapterPosition(currentView) == parent.GetAdapter()!.ItemCount - 1;

    protected static bool IsFirstItem(RecyclerView parent, View currentView)
        => parent.GetChildAdapterPosition(currentView) == 0;

    #endregion
}
