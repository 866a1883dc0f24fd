/*
 * Reports, after every scroll, the adapter position of the last fully visible item, but only when
 * the RecyclerView uses a GridLayoutManager; scrolls under any other layout manager raise nothing.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Catalog;

public class ProductsScrollListener : RecyclerView.OnScrollListener
{
    public event Action<int>? VisibilityChanged;
    
    public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
    {
        if (recyclerView.GetLayoutManager() is not GridLayoutManager gridLayoutManager) return;
        
        // RecyclerView returns NO_POSITION (-1) here when no item is completely visible, and that
        // value is passed on unchanged.
        var lastVisibleItem = gridLayoutManager.FindLastCompletelyVisibleItemPosition();
        VisibilityChanged?.Invoke(lastVisibleItem);
    }
}
