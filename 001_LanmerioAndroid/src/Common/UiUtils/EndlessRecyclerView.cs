using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Common.UiUtils;

/// <summary>
/// A list that asks for the next page when its last items scroll into view, while HasNextPage;
/// one request at a time, until the adapter's item count changes.
/// </summary>
public class EndlessRecyclerView : RecyclerView
{
    /// <summary>
    /// The next page is asked for when this many items or fewer are left below the last visible
    /// one.
    /// </summary>
    private const int VisibleThreshold = 5;

    private OnLoadMoreListener _onLoadMoreListener;
    private int? _itemCountAtRequest;

    public EndlessRecyclerView(Context context) : base(context)
    {
    }

    public EndlessRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public EndlessRecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    protected EndlessRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// False once the last page is loaded; no more pages are asked for then.
    /// </summary>
    public bool HasNextPage { get; set; }

    public void SetOnLoadMoreListener(OnLoadMoreListener onLoadMoreListener)
    {
        _onLoadMoreListener = onLoadMoreListener;
    }

    public override void OnScrolled(int dx, int dy)
    {
        base.OnScrolled(dx, dy);

        var adapter = GetAdapter();
        if (_onLoadMoreListener == null || adapter == null || !HasNextPage)
        {
            return;
        }

        // A request is pending until the new page changes the item count.
        if (_itemCountAtRequest == adapter.ItemCount)
        {
            return;
        }

        _itemCountAtRequest = null;

        if (GetLayoutManager() is not LinearLayoutManager layoutManager)
        {
            return;
        }

        if (layoutManager.FindLastVisibleItemPosition() + VisibleThreshold >= adapter.ItemCount)
        {
            _itemCountAtRequest = adapter.ItemCount;
            _onLoadMoreListener.OnLoadMore();
        }
    }
}
