/*
 * Turns the data-change callbacks of one RecyclerView adapter into C# events whose sender is that
 * adapter, so a handler shared by several observers can tell which adapter changed. Each callback
 * copies its arguments into a matching event-args object, and with no subscribers a callback does
 * nothing. A subscriber must unsubscribe from the events and also unregister the observer from the
 * adapter to stop receiving them.
 */
using AndroidX.RecyclerView.Widget;
using System;

namespace ViewSparsedRecycler;

class EventAdapterDataObserver : RecyclerView.AdapterDataObserver
{
    #region Fields

    /// <summary>
    /// Passed as the sender of every event in place of the observer itself.
    /// </summary>
    private readonly RecyclerView.Adapter _adapter;

    #endregion

    #region Constructors

    public EventAdapterDataObserver(RecyclerView.Adapter adapter)
    {
        _adapter = adapter;
    }

    #endregion

    #region Events

    public event EventHandler Changed;

    public event EventHandler<ItemRangeChangedEventArgs> ItemRangeChanged;

    public event EventHandler<ItemRangeInsertedEventArgs> ItemRangeInserted;

    public event EventHandler<ItemRangeMovedEventArgs> ItemRangeMoved;

    public event EventHandler<ItemRangeRemovedEventArgs> ItemRangeRemoved;

    #endregion

    #region Methods

    public override void OnChanged() => Changed?.Invoke(_adapter, EventArgs.Empty);

    /// <summary>
    /// Leaves Payload null, so handlers see a single event type for changes with and without
    /// payload.
    /// </summary>
    public override void OnItemRangeChanged(int positionStart, int itemCount) =>
        ItemRangeChanged?.Invoke(_adapter, new ItemRangeChangedEventArgs
        {
            PositionStart = positionStart, ItemCount = itemCount,
        });

    public override void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object? payload) =>
        ItemRangeChanged?.Invoke(_adapter, new ItemRangeChangedEventArgs
        {
            PositionStart = positionStart, ItemCount = itemCount, Payload = payload,
        });

    public override void OnItemRangeInserted(int positionStart, int itemCount) =>
        ItemRangeInserted?.Invoke(_adapter, new ItemRangeInsertedEventArgs
        {
            PositionStart = positionStart, ItemCount = itemCount,
        });

    /// <summary>
    /// Keeps the item count as well as both ends of the move.
    /// </summary>
    public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) =>
        ItemRangeMoved?.Invoke(_adapter, new ItemRangeMovedEventArgs
        {
            FromPosition = fromPosition, ToPosition = toPosition, ItemCount = itemCount,
        });

    public override void OnItemRangeRemoved(int positionStart, int itemCount) =>
        ItemRangeRemoved?.Invoke(_adapter, new ItemRangeRemovedEventArgs
        {
            PositionStart = positionStart, ItemCount = itemCount,
        });

    #endregion

    #region Nested type: ItemRangeChangedEventArgs

    /// <summary>
    /// A plain property bag filled in by the callbacks above; its positions belong to the watched
    /// adapter, not to any combined list.
    /// </summary>
    public class ItemRangeChangedEventArgs
    {
        #region Properties

        public int ItemCount { get; set; }

        /// <summary>
        /// Null for the overload without payload; otherwise it holds whatever the adapter sent.
        /// </summary>
        public Java.Lang.Object? Payload { get; set; }

        public int PositionStart { get; set; }

        #endregion
    }

    #endregion

    #region Nested type: ItemRangeInsertedEventArgs

    public class ItemRangeInsertedEventArgs
    {
        #region Properties

        public int ItemCount { get; set; }

        public int PositionStart { get; set; }

        #endregion
    }

    #endregion

    #region Nested type: ItemRangeMovedEventArgs

    public class ItemRangeMovedEventArgs
    {
        #region Properties

        public int FromPosition { get; set; }

        public int ItemCount { get; set; }

        public int ToPosition { get; set; }

        #endregion
    }

    #endregion

    #region Nested type: ItemRangeRemovedEventArgs

    public class ItemRangeRemovedEventArgs
    {
        #region Properties

        public int ItemCount { get; set; }

        public int PositionStart { get; set; }

        #endregion
    }

    #endregion
}
