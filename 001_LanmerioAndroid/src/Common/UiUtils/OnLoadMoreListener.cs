using System;

namespace Lanmerio.Android.Common.UiUtils;

/// <summary>
/// What an EndlessRecyclerView does when its end comes into view: load the next page.
/// </summary>
public class OnLoadMoreListener
{
    private readonly Action _onLoadMore;

    public OnLoadMoreListener(Action onLoadMore)
    {
        _onLoadMore = onLoadMore;
    }

    public void OnLoadMore()
    {
        _onLoadMore?.Invoke();
    }
}
