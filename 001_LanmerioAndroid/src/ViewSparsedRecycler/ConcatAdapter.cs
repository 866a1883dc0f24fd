/*
 * Presents several RecyclerView adapters as one list, in the order they were given. A combined
 * position is mapped to a child adapter and a local position by walking the children and
 * subtracting their item counts. Item ids, and view types unless common views are used, are packed
 * as the child's value times ADAPTER_NUMBER_RESERVE plus the child's index, so the child can be
 * recovered later. Each holder remembers which child bound it until it is recycled, and holder
 * callbacks are routed back to that child. Child change notifications are followed only while this
 * adapter has observers, and are shifted by the item counts of the children before the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace ViewSparsedRecycler;

public class ConcatAdapter : RecyclerView.Adapter
{
    #region Constants

    /// <summary>
    /// Serves both as the limit on the number of children and as the multiplier that packs a child
    /// index into ids and view types; the index is the remainder after dividing by it.
    /// </summary>
    public const int ADAPTER_NUMBER_RESERVE = 1000;
    /// <summary>
    /// Largest child item id accepted before it is multiplied by ADAPTER_NUMBER_RESERVE.
    /// </summary>
    public const long MAX_ITEM_ID = 9223372036854775L;
    /// <summary>
    /// Largest child view type accepted when view types are packed, which is only when
    /// UsesCommonViews is false.
    /// </summary>
    public const int MAX_VIEW_TYPE = 2147483;

    #endregion

    #region Fields

    /// <summary>
    /// Children in display order; the index of a child here is the value packed into its ids and
    /// view types.
    /// </summary>
    private List<RecyclerView.Adapter> _adapters = new();
    /// <summary>
    /// One observer per child, present only while this adapter has observers of its own.
    /// </summary>
    private Dictionary<RecyclerView.Adapter, EventAdapterDataObserver> _subscriptions = new();
    /// <summary>
    /// Which child last bound each holder; an entry is added on bind and removed on recycle.
    /// </summary>
    private Dictionary<RecyclerView.ViewHolder, RecyclerView.Adapter> _boundAdapters = new();

    #endregion

    #region Constructors

    /// <summary>
    /// Children are added in enumeration order through Concat, so more than ADAPTER_NUMBER_RESERVE
    /// children, or the same instance twice, throws here.
    /// </summary>
    public ConcatAdapter(IEnumerable<RecyclerView.Adapter> adapters, bool usesCommonViews = false)

    {
        UsesCommonViews = usesCommonViews;

        foreach (var adapter in adapters)
        {
            Concat(adapter);
        }
    }

    public ConcatAdapter(
        params RecyclerView.Adapter[] adapters
    ) : this(adapters, false)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// True only when every child has stable ids, and true for an empty list; the value is copied
    /// to the base property when the first observer registers.
    /// </summary>
    public bool HasStableIds
    {
        get => _adapters.All(a => a.HasStableIds);
    }

    /// <summary>
    /// Read fresh from the children on every call, so it follows their changes without any cached
    /// total.
    /// </summary>
    public override int ItemCount
    {
        get => _adapters.Sum(a => a.ItemCount);
    }

    public bool UsesCommonViews { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Example: child 2 reporting id 45 gives 45 * 1000 + 2 = 45002, and the remainder 2 names the
    /// child.
    /// </summary>
    public override long GetItemId(int position)
    {
        (int adapterPosition, int localPosition) = ResolveAdapterPosition(position);
        RecyclerView.Adapter adapter = _adapters[adapterPosition];
        var itemId = adapter.GetItemId(localPosition);

        if (itemId > MAX_ITEM_ID)
        {
            throw new InvalidOperationException(
                $"Adapter {adapter} contains item with " +
                $"id that exceeds maximum of concatenating adapter"
            );
        }

        return (itemId * ADAPTER_NUMBER_RESERVE) + adapterPosition;
    }

    public override int GetItemViewType(int position)
    {
        (int adapterPosition, int localPosition) = ResolveAdapterPosition(position);
        RecyclerView.Adapter adapter = _adapters[adapterPosition];
        var itemType = adapter.GetItemViewType(localPosition);
        // With common views the child's type passes through unchanged, so all children must agree
        // on what each type means; OnCreateViewHolder then asks the children in turn.
        if (UsesCommonViews) return itemType;

        if (itemType > MAX_VIEW_TYPE)
        {
            throw new InvalidOperationException(
                $"Adapter {adapter} contains item with view type that exceeds the number " +
                $"allotted to each concatenated adapter if used viewTypes are not common"
            );
        }

        // Example: child 1 returning type 2 gives 2001, which OnCreateViewHolder and
        // GetAdapterForHolder split back into child 1 and type 2.
        return (itemType * ADAPTER_NUMBER_RESERVE) + adapterPosition;
    }

    public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        => _adapters.ForEach(a => a.OnAttachedToRecyclerView(recyclerView));

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        (int adapterPosition, int localPosition) = ResolveAdapterPosition(position);
        // Recorded before binding, so later window, recycle and failure callbacks for this holder
        // reach the same child even in common-view mode.
        _boundAdapters[holder] = _adapters[adapterPosition];
        _adapters[adapterPosition].OnBindViewHolder(holder, localPosition);
    }

    public override void OnBindViewHolder(
        RecyclerView.ViewHolder holder,
        int position,
        IList<Java.Lang.Object> payloads)
    {
        (int adapterPosition, int localPosition) = ResolveAdapterPosition(position);
        // Same routing record as the two-argument overload; the payloads are passed through as
        // they are.
        _boundAdapters[holder] = _adapters[adapterPosition];
        _adapters[adapterPosition].OnBindViewHolder(holder, localPosition, payloads);
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(
        ViewGroup parent,
        int viewType)
    {
        if (UsesCommonViews)
        {
            // Children are asked in list order and the first non-null holder wins; because Select
            // is lazy, children after the first success are not called. Null comes back if every
            // child returns null.
            return _adapters
                .Select(a => a.OnCreateViewHolder(parent, viewType))
                .FirstOrDefault(vh => vh is not null);
        }
        else
        {
            // Reverses the packing done in GetItemViewType: 2001 gives child index 1 and local
            // type 2.
            var adapterType = viewType % ADAPTER_NUMBER_RESERVE;
            var localType = viewType / ADAPTER_NUMBER_RESERVE;
            return _adapters[adapterType].OnCreateViewHolder(parent, localType);
        }
    }

    public override void OnDetachedFromRecyclerView(RecyclerView recyclerView) =>
        _adapters.ForEach(a => a.OnDetachedFromRecyclerView(recyclerView));

    /// <summary>
    /// These holder callbacks go only to the child that owns the holder, as found by
    /// GetAdapterForHolder.
    /// </summary>
    public override bool OnFailedToRecycleView(Java.Lang.Object holder)
        => GetAdapterForHolder(holder).OnFailedToRecycleView(holder);

    public override void OnViewAttachedToWindow(
        Java.Lang.Object holder
    ) => GetAdapterForHolder(holder).OnViewAttachedToWindow(holder);

    public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        => GetAdapterForHolder(holder).OnViewDetachedFromWindow(holder);

    public override void OnViewRecycled(Java.Lang.Object holder)
    {
        // The owner is looked up before its entry is removed, since the common-view lookup reads
        // that entry first.
        GetAdapterForHolder(holder).OnViewRecycled(holder);
        _boundAdapters.Remove(holder.JavaCast<RecyclerView.ViewHolder>());
    }

    public override void RegisterAdapterDataObserver(RecyclerView.AdapterDataObserver observer)
    {
        // Children are subscribed only when the first observer arrives. Stable-id state is set
        // before base registration, because RecyclerView refuses to change it once observers
        // exist.
        if (!HasObservers)
        {
            _adapters.ForEach(SubscribeToAdapterChanges);
            base.HasStableIds = HasStableIds;
        }

        base.RegisterAdapterDataObserver(observer);
    }

    public override void UnregisterAdapterDataObserver(RecyclerView.AdapterDataObserver observer)
    {
        base.UnregisterAdapterDataObserver(observer);
        // Checked after unregistering, so the children are released when the last observer leaves.
        if (!HasObservers)
        {
            _adapters.ForEach(UnsubscribeFromAdapterChanges);
        }
    }

    private void Concat(RecyclerView.Adapter adapter)
    {
        EnsureCanAddAdapter(adapter);
        _adapters.Add(adapter);
    }

    private void EnsureCanAddAdapter(RecyclerView.Adapter adapter)
    {
        // At ADAPTER_NUMBER_RESERVE children, a further index would no longer fit in the remainder
        // used for packing.
        if (_adapters.Count == ADAPTER_NUMBER_RESERVE)
        {
            throw new InvalidOperationException(
                $"Cannot concatenate more than {ADAPTER_NUMBER_RESERVE} of adapters"
            );
        }

        // _subscriptions and _boundAdapters are keyed by adapter instance, and GetAdapterOffset
        // stops at the first match, so each instance may appear only once.
        if (_adapters.Contains(adapter))
            throw new InvalidOperationException("Adapter has already been added");
    }

    private RecyclerView.Adapter GetAdapterForHolder(Java.Lang.Object javaHolder)
    {
        var holder = javaHolder.JavaCast<RecyclerView.ViewHolder>();
        int adapterIndex = -1;
        // With common views the type carries no source index, so the source comes from the
        // source that last bound the holder, or else from its list position.
        if (UsesCommonViews)
        {
            if (_boundAdapters.TryGetValue(holder, out var bound)) return bound;
            adapterIndex = ResolveAdapterPosition(holder.AdapterPosition).adapter;
        }
        else
        {
            // The remainder of the packed type is the child's index.
            adapterIndex = holder.ItemViewType % ADAPTER_NUMBER_RESERVE;
        }

        return _adapters[adapterIndex];
    }

    /// <summary>
    /// Sums the item counts of the children ahead of the given one, read at call time. Example:
    /// children with 3 and 5 items give the second child an offset of 3.
    /// </summary>
    private int GetAdapterOffset(RecyclerView.Adapter adapter) => _adapters
        .TakeWhile(a => a != adapter)
        .Sum(a => a.ItemCount);

    /// <summary>
    /// OnChanged carries no range, so the whole combined list is refreshed.
    /// </summary>
    private void OnAdapterChanged(object sender, EventArgs e) => NotifyDataSetChanged();

    private void OnAdapterItemRangeChanged(object sender, EventAdapterDataObserver.ItemRangeChangedEventArgs e)
    {
        // The sender is the child adapter, which EventAdapterDataObserver passes instead of
        // itself. Example: local position 0 of a child preceded by 3 items becomes combined
        // position 3.
        var adapter = sender as RecyclerView.Adapter;
        NotifyItemRangeChanged(e.PositionStart + GetAdapterOffset(adapter), e.ItemCount, e.Payload);
    }

    private void OnAdapterItemRangeInserted(object sender, EventAdapterDataObserver.ItemRangeInsertedEventArgs e)
    {
        var adapter = sender as RecyclerView.Adapter;
        NotifyItemRangeInserted(e.PositionStart + GetAdapterOffset(adapter), e.ItemCount);
    }

    private void OnAdapterItemRangeMoved(object sender, EventAdapterDataObserver.ItemRangeMovedEventArgs e)
    {
        var adapter = sender as RecyclerView.Adapter;
        // Both ends are shifted by the same offset, since a child moves items only within its own
        // range.
        var offset = GetAdapterOffset(adapter);
        NotifyItemMoved(e.FromPosition + offset, e.ToPosition + offset);
    }

    private void OnAdapterItemRangeRemoved(object sender, EventAdapterDataObserver.ItemRangeRemovedEventArgs e)
    {
        var adapter = sender as RecyclerView.Adapter;
        NotifyItemRangeRemoved(e.PositionStart + GetAdapterOffset(adapter), e.ItemCount);
    }

    /// <summary>
    /// Subtracts each child's count while the position lies past it. Example: with counts 3 and 5,
    /// position 4 exceeds 2, so it becomes local 1 in child 1, and 1 ≤ 4 stops the walk, giving (1,
    /// 1). Children with zero items are passed over, since any position ≥ 0 exceeds -1. The
    /// position must be below ItemCount, or the child index comes out equal to the number of
    /// children.
    /// </summary>
    private (int adapter, int position) ResolveAdapterPosition(int position)
    {
        int adapterPosition = 0;
        int localPosition = position;

        foreach (var adapter in _adapters)
        {
            if (localPosition > adapter.ItemCount - 1)
            {
                localPosition -= adapter.ItemCount;
                adapterPosition++;
            }
            else
            {
                break;
            }
        }

        return (adapterPosition, localPosition);
    }

    private void SubscribeToAdapterChanges(RecyclerView.Adapter adapter)
    {
        // The observer reports this child as sender, so the shared handlers can compute its
        // offset; it is stored so it can be detached later.
        var subscription = new EventAdapterDataObserver(adapter);
        subscription.Changed += OnAdapterChanged;
        subscription.ItemRangeChanged += OnAdapterItemRangeChanged;
        subscription.ItemRangeInserted += OnAdapterItemRangeInserted;
        subscription.ItemRangeMoved += OnAdapterItemRangeMoved;
        subscription.ItemRangeRemoved += OnAdapterItemRangeRemoved;
        adapter.RegisterAdapterDataObserver(subscription);

        _subscriptions[adapter] = subscription;
    }

    private void UnsubscribeFromAdapterChanges(RecyclerView.Adapter adapter)
    {
        // A child with no stored observer is skipped, so unsubscribing twice does nothing.
        if (!_subscriptions.TryGetValue(adapter, out var subscription)) return;

        subscription.Changed -= OnAdapterChanged;
        subscription.ItemRangeChanged -= OnAdapterItemRangeChanged;
        subscription.ItemRangeInserted -= OnAdapterItemRangeInserted;
        subscription.ItemRangeMoved -= OnAdapterItemRangeMoved;
        subscription.ItemRangeRemoved -= OnAdapterItemRangeRemoved;
        adapter.UnregisterAdapterDataObserver(subscription);

        _subscriptions.Remove(adapter);
    }

    #endregion
}
