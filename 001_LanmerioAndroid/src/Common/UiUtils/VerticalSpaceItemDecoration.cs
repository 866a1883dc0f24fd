/*
 * Adds a fixed bottom gap under each list item, converted from dp once. The last item gets no gap
 * when SkipLastItem is true. Subclasses can override GetBottomOffset to vary the gap per item.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Common.UiUtils;

public class VerticalSpaceItemDecoration : RecyclerView.ItemDecoration
{
    readonly int _spaceInPx;

    public VerticalSpaceItemDecoration(int spaceInDp, bool skipLastItem = true)
    {
        _spaceInPx = Converter.DpToPx(spaceInDp);
        SkipLastItem = skipLastItem;
    }

    #region Public properties

    protected readonly bool SkipLastItem;

    #endregion

    #region Overridden methods

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        outRect.Bottom = GetBottomOffset(parent, view);
    }

    #endregion

    #region Protected methods

    protected virtual int GetBottomOffset(RecyclerView parent, View currentView)
    {
        return SkipLastItem && IsLastItem(parent, currentView) ?
            0 :
            _spaceInPx;
    }

    /// <summary>
    /// Returns false when no adapter is attached. Otherwise it compares the view's adapter position
    /// with ItemCount - 1, so in an empty adapter a view at position -1 matches.
    /// </summary>
    protected static bool IsLastItem(RecyclerView parent, View currentView)
    {
        if (parent?.GetAdapter() is not null)
        {
            var lastIndex = parent.GetChildAdapterPosition(currentView);
            var currentIndex = parent.GetAdapter()?.ItemCount - 1;

            return lastIndex == currentIndex;
        }
        
        return false;
    }

    #endregion
}
