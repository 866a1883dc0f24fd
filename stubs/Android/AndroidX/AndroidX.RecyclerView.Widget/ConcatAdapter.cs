// Stand-in for the Android host (AndroidX RecyclerView): ConcatAdapter, which shows the items of several
// adapters one after another. Each adapter keeps its own view types (isolated, as by default), positions
// are mapped to the adapter holding them, and a change an adapter notifies is passed on at its offset.
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// Unlike AndroidX's ConcatAdapter, this stub does not pass OnViewRecycled,
    /// OnViewAttachedToWindow, OnViewDetachedFromWindow, OnFailedToRecycleView,
    /// OnAttachedToRecyclerView or GetItemId on to the inner adapters, so they never hear them.
    /// </summary>
    [Register("androidx/recyclerview/widget/ConcatAdapter")]
    public sealed class ConcatAdapter : RecyclerView.Adapter
    {
        private readonly List<RecyclerView.Adapter> _adapters = new List<RecyclerView.Adapter>();
        private readonly List<(RecyclerView.Adapter Adapter, int ViewType)> _viewTypes = new List<(RecyclerView.Adapter, int)>();

        public ConcatAdapter(params RecyclerView.Adapter[] adapters)
        {
            foreach (var adapter in adapters)
            {
                _adapters.Add(adapter);
                adapter.RegisterAdapterDataObserver(new Forwarder(this, adapter));
            }
        }

        public override int ItemCount
        {
            get
            {
                var count = 0;
                foreach (var adapter in _adapters)
                    count += adapter.ItemCount;
                return count;
            }
        }

        public override int GetItemViewType(int position)
        {
            var (adapter, local) = Find(position);
            var entry = (adapter, adapter.GetItemViewType(local));
            var index = _viewTypes.IndexOf(entry);
            if (index < 0)
            {
                _viewTypes.Add(entry);
                index = _viewTypes.Count - 1;
            }
            return index;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var (adapter, localType) = _viewTypes[viewType];
            return adapter.OnCreateViewHolder(parent, localType);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var (adapter, local) = Find(position);
            adapter.OnBindViewHolder(holder, local);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
        {
            var (adapter, local) = Find(position);
            adapter.OnBindViewHolder(holder, local, payloads);
        }

        private (RecyclerView.Adapter Adapter, int Local) Find(int position)
        {
            var local = position;
            foreach (var adapter in _adapters)
            {
                var count = adapter.ItemCount;
                if (local < count)
                    return (adapter, local);
                local -= count;
            }
            throw new Java.Lang.IndexOutOfBoundsException($"Position {position} is outside the {ItemCount} items.");
        }

        private int OffsetOf(RecyclerView.Adapter target)
        {
            var offset = 0;
            foreach (var adapter in _adapters)
            {
                if (adapter == target)
                    break;
                offset += adapter.ItemCount;
            }
            return offset;
        }

        private sealed class Forwarder : RecyclerView.AdapterDataObserver
        {
            private readonly ConcatAdapter _owner;
            private readonly RecyclerView.Adapter _adapter;

            public Forwarder(ConcatAdapter owner, RecyclerView.Adapter adapter)
            {
                _owner = owner;
                _adapter = adapter;
            }

            public override void OnChanged() => _owner.NotifyDataSetChanged();

            public override void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) =>
                _owner.NotifyItemRangeChanged(_owner.OffsetOf(_adapter) + positionStart, itemCount, payload);

            public override void OnItemRangeInserted(int positionStart, int itemCount) =>
                _owner.NotifyItemRangeInserted(_owner.OffsetOf(_adapter) + positionStart, itemCount);

            public override void OnItemRangeRemoved(int positionStart, int itemCount) =>
                _owner.NotifyItemRangeRemoved(_owner.OffsetOf(_adapter) + positionStart, itemCount);

            /// <summary>
            /// A move becomes a full data-set change here, whereas AndroidX's ConcatAdapter passes
            /// the move on at the moving adapter's offset.
            /// </summary>
            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) => _owner.NotifyDataSetChanged();
        }
    }
}
