using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace ViewSparsedRecycler;

/// <summary>
/// Wraps an adapter and places single fixed views among its items: each view sits at the
/// position its function returns at the time, read again on every layout, so a view can follow
/// the end of a list that grows. The wrapped adapter's rows fill the other positions in order.
/// </summary>
public class ViewSparseRecyclerAdapter : RecyclerView.Adapter
{
    private readonly RecyclerView.Adapter _baseAdapter;
    private readonly List<SparseView> _views = new();

    public ViewSparseRecyclerAdapter(RecyclerView.Adapter baseAdapter)
    {
        _baseAdapter = baseAdapter;

        var observer = new EventAdapterDataObserver(baseAdapter);
        observer.Changed += (_, _) => NotifyDataSetChanged();
        observer.ItemRangeChanged += (_, _) => NotifyDataSetChanged();
        observer.ItemRangeInserted += (_, _) => NotifyDataSetChanged();
        observer.ItemRangeMoved += (_, _) => NotifyDataSetChanged();
        observer.ItemRangeRemoved += (_, _) => NotifyDataSetChanged();
        _baseAdapter.RegisterAdapterDataObserver(observer);
    }

    public override int ItemCount => _baseAdapter.ItemCount + _views.Count;

    /// <summary>
    /// Places the view at the position the function gives; of views asking for the same
    /// position, the lower order comes first. Returns the holder of the view.
    /// </summary>
    public RecyclerView.ViewHolder AddView(View view, Func<int> position, int order)
    {
        // Each view gets its own negative view type, apart from the wrapped adapter's types.
        var viewType = -1 - _views.Count;
        var sparseView = new SparseView(new SparseViewHolder(view), position, order, viewType);
        _views.Add(sparseView);
        NotifyDataSetChanged();
        return sparseView.Holder;
    }

    public override int GetItemViewType(int position)
    {
        var sparseView = SparseViewAt(position, out var basePosition);
        return sparseView?.ViewType ?? _baseAdapter.GetItemViewType(basePosition);
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var sparseView = _views.FirstOrDefault(v => v.ViewType == viewType);
        return sparseView != null ? sparseView.Holder : _baseAdapter.OnCreateViewHolder(parent, viewType);
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (SparseViewAt(position, out var basePosition) == null)
        {
            _baseAdapter.OnBindViewHolder(holder, basePosition);
        }
    }

    /// <summary>
    /// The fixed view at the adapter position, or null and the wrapped adapter's position there.
    /// </summary>
    private SparseView SparseViewAt(int position, out int basePosition)
    {
        var lastPosition = ItemCount - 1;
        var previous = -1;
        var before = 0;
        foreach (var sparseView in _views.OrderBy(v => v.Position()).ThenBy(v => v.Order))
        {
            // A view asking for a taken or out-of-range position goes to the next free one.
            var placed = Math.Min(Math.Max(sparseView.Position(), previous + 1), lastPosition);
            if (placed == position)
            {
                basePosition = RecyclerView.NoPosition;
                return sparseView;
            }

            if (placed < position)
            {
                before++;
            }

            previous = placed;
        }

        basePosition = position - before;
        return null;
    }

    private sealed class SparseView
    {
        public SparseView(SparseViewHolder holder, Func<int> position, int order, int viewType)
        {
            Holder = holder;
            Position = position;
            Order = order;
            ViewType = viewType;
        }

        public SparseViewHolder Holder { get; }

        public Func<int> Position { get; }

        public int Order { get; }

        public int ViewType { get; }
    }

    private sealed class SparseViewHolder : RecyclerView.ViewHolder
    {
        public SparseViewHolder(View itemView) : base(itemView)
        {
            // The one view is kept for its position, never recycled for another.
            IsRecyclable = false;
        }
    }
}
