/*
 * Adds horizontal padding only at the list's edges: MarginStart left of position 0 and MarginEnd
 * right of the last position. The margin values are used as given, with no unit conversion.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Common.UiUtils;

public class StartEndMarginDivider : RecyclerView.ItemDecoration
{
    public StartEndMarginDivider(RecyclerView.Adapter adapter, int marginStart, int marginEnd)
    {
        Adapter = adapter;
        MarginStart = marginStart;
        MarginEnd = marginEnd;
    }

    #region Public properties

    public RecyclerView.Adapter Adapter { get; }

    public int MarginStart { get; }

    public int MarginEnd { get; }

    #endregion

    #region Overridden methods

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        var position = parent.GetChildAdapterPosition(view);
        if (position == 0)
        {
            outRect.Left = MarginStart;
        }

        // Compares against the adapter passed to the constructor rather than the parent's, so the
        // two must match; a view with position -1 gets neither margin.
        if (position == Adapter.ItemCount - 1)
        {
            outRect.Right = MarginEnd;
        }
    }

    #endregion
}
