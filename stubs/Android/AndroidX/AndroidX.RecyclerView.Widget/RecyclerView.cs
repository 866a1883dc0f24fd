// Stand-in for the Android host (AndroidX RecyclerView). There is no screen to fill, so every item is laid
// out: when an adapter is set or notifies a change, the next layout pass (on the main loop, once the list is
// in a window: a detached list lays nothing out until it is attached again) asks the
// adapter for its items (ItemCount; OnCreateViewHolder for each view type, holders being reused as a real
// recycler reuses them; OnBindViewHolder for each position) through the layout manager's OnLayoutChildren,
// and holds their views as its children. Scroll listeners hear ScrollToPosition / ScrollBy.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private readonly DataObserver _observer;
        private bool _layoutPosted;

        public RecyclerView(Context context) : base(context)
        {
            _observer = new DataObserver(this);
            Recycled = new Recycler(this);
        }

        /// <summary>
        /// Only a LinearLayoutManager is made from app:layoutManager here; AndroidX builds whatever
        /// layout manager class the attribute names.
        /// </summary>
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _observer = new DataObserver(this);
            Recycled = new Recycler(this);
            // The layout's app:layoutManager names the layout manager (here the linear one the layouts name).
            if (attrs?.GetAttributeValue("http://schemas.android.com/apk/res-auto", "layoutManager")?.EndsWith(nameof(LinearLayoutManager)) == true)
                SetLayoutManager(new LinearLayoutManager(context));
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _observer = new DataObserver(this);
            Recycled = new Recycler(this);
        }

        internal Recycler Recycled { get; }

        internal State LayoutState { get; } = new State();

        public bool HasFixedSize { get; set; }

        private ItemAnimator _itemAnimator = new DefaultItemAnimator();

        public int ScrollState { get; private set; }

        public Adapter GetAdapter() => _adapter;

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter == adapter)
                return;
            if (_adapter != null)
            {
                _adapter.UnregisterAdapterDataObserver(_observer);
                _adapter.OnDetachedFromRecyclerView(this);
                Recycled.Clear();
            }
            _adapter = adapter;
            if (_adapter != null)
            {
                _adapter.RegisterAdapterDataObserver(_observer);
                _adapter.OnAttachedToRecyclerView(this);
            }
            PostLayout();
        }

        public LayoutManager GetLayoutManager() => _layoutManager;

        /// <summary>
        /// AndroidX throws IllegalArgumentException when the layout manager is already attached to
        /// another RecyclerView; this stub just takes it over.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager?.SetRecyclerView(null);
            _layoutManager = layout;
            _layoutManager?.SetRecyclerView(this);
            PostLayout();
        }

        /// <summary>
        /// The animator is only stored; this stub never animates a change, since the next layout
        /// pass rebinds every item.
        /// </summary>
        public void SetItemAnimator(ItemAnimator animator) => _itemAnimator = animator;

        /// <summary>
        /// Decorations are only stored in this stub: their offsets and OnDraw are never applied,
        /// and CalculateItemDecorationsForChild and the decorated sizes ignore them, whereas
        /// AndroidX adds each offset around its item and draws every decoration.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);

        public void AddItemDecoration(ItemDecoration decor, int index) => _decorations.Insert(index < 0 ? _decorations.Count : index, decor);

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);

        public void ScrollToPosition(int position)
        {
            _layoutManager?.ScrollToPosition(position);
            Post(() => DispatchScrolled(0, 0));
        }

        public void SmoothScrollToPosition(int position)
        {
            if (_layoutManager != null)
                _layoutManager.SmoothScrollToPosition(this, LayoutState, position);
        }

        /// <summary>
        /// AndroidX passes the distance to the layout manager and reports only the part it
        /// consumed; this stub moves the view's own scroll position by the whole amount and reports
        /// it unchanged.
        /// </summary>
        public new void ScrollBy(int x, int y)
        {
            base.ScrollBy(x, y);
            DispatchScrolled(x, y);
        }

        /// <summary>
        /// AndroidX asks the layout manager for the scroll offset and range; in this stub they are
        /// the view's ScrollY and Height.
        /// </summary>
        public int ComputeVerticalScrollOffset() => ScrollY;

        public int ComputeVerticalScrollRange() => Height;

        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;

        /// <summary>
        /// AndroidX throws IllegalArgumentException for a view whose parent is another view; this
        /// stub only looks the view up and gives null for one it has not bound.
        /// </summary>
        public ViewHolder GetChildViewHolder(View child) => Recycled.HolderOf(child);

        /// <summary>Stand-in-only: runs the pending layout pass now (the main loop runs it otherwise).</summary>
        public void LayoutNow()
        {
            _layoutPosted = false;
            if (_layoutManager == null || _adapter == null)
            {
                Recycled.RecycleAll();
                return;
            }
            LayoutState.ItemCount = _adapter.ItemCount;
            _layoutManager.DetachAndScrapAttachedViews(Recycled);
            _layoutManager.OnLayoutChildren(Recycled, LayoutState);
            Recycled.RecycleScrap();
        }

        internal void PostLayout()
        {
            if (_layoutPosted)
                return;
            _layoutPosted = true;
            Post(LayoutPosted);
        }

        private void LayoutPosted()
        {
            if (_layoutPosted && IsAttachedToWindow)
                LayoutNow();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            Post(LayoutPosted);
        }

        internal void DispatchScrolled(int dx, int dy)
        {
            OnScrolled(dx, dy);
            foreach (var listener in _scrollListeners.ToArray())
                listener.OnScrolled(this, dx, dy);
        }

        public virtual void OnScrolled(int dx, int dy)
        {
        }

        /// <summary>Stand-in-only: the user flings the list (scroll state changes, then OnScrolled).</summary>
        public void PerformScroll(int dx, int dy)
        {
            SetScrollState(ScrollStateDragging);
            ScrollBy(dx, dy);
            SetScrollState(ScrollStateIdle);
        }

        /// <summary>
        /// Listeners hear every call here, even one that sets the current state again; AndroidX
        /// returns early when the state does not change.
        /// </summary>
        private void SetScrollState(int state)
        {
            ScrollState = state;
            foreach (var listener in _scrollListeners.ToArray())
                listener.OnScrollStateChanged(this, state);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        private sealed class DataObserver : AdapterDataObserver
        {
            private readonly RecyclerView _view;

            public DataObserver(RecyclerView view) => _view = view;

            public override void OnChanged() => _view.PostLayout();

            public override void OnItemRangeChanged(int positionStart, int itemCount) => _view.PostLayout();

            public override void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => _view.PostLayout();

            public override void OnItemRangeInserted(int positionStart, int itemCount) => _view.PostLayout();

            public override void OnItemRangeRemoved(int positionStart, int itemCount) => _view.PostLayout();

            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) => _view.PostLayout();
        }

        [Register("androidx/recyclerview/widget/RecyclerView$State")]
        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$LayoutParams")]
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
            }

            internal ViewHolder Holder { get; set; }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$RecycledViewPool")]
        public class RecycledViewPool : Java.Lang.Object
        {
        }

        [Register("androidx/recyclerview/widget/RecyclerView$OnScrollListener")]
        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ItemDecoration")]
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.Set(0, 0, 0, 0);
            }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ItemAnimator")]
        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        [Register("androidx/recyclerview/widget/RecyclerView$AdapterDataObserver")]
        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged()
            {
            }

            public virtual void OnItemRangeChanged(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => OnItemRangeChanged(positionStart, itemCount);

            public virtual void OnItemRangeInserted(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeRemoved(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount)
            {
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ViewHolder")]
        public abstract class ViewHolder : Java.Lang.Object
        {

            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public View ItemView { get; }

            internal RecyclerView Owner { get; set; }

            internal int Position { get; set; } = NoPosition;

            /// <summary>
            /// Both equal the bound position in this stub; in AndroidX they can differ while
            /// adapter updates wait for the next layout.
            /// </summary>
            public int AdapterPosition => Position;

            public int LayoutPosition => Position;

            public int ItemViewType { get; internal set; }

            public long ItemId { get; internal set; } = NoId;

            public bool IsRecyclable { get; set; } = true;

            public override string ToString() => $"ViewHolder{{position={Position} type={ItemViewType}}}";
        }

        [Register("androidx/recyclerview/widget/RecyclerView$Adapter")]
        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public bool HasObservers => _observers.Count > 0;

            public bool HasStableIds { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoId;

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                // Here this message goes with a null holder and the item view's parent is never
                // checked, whereas AndroidX throws it when the new holder's view already has a
                // parent.
                var holder = OnCreateViewHolder(parent, viewType)
                    ?? throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created.");
                holder.ItemViewType = viewType;
                return holder;
            }

            public void BindViewHolder(ViewHolder holder, int position)
            {
                holder.Position = position;
                if (HasStableIds)
                    holder.ItemId = GetItemId(position);
                OnBindViewHolder(holder, position, new List<Java.Lang.Object>());
            }

            /// <summary>
            /// Duplicates are kept here, and an unknown observer is ignored on removal; AndroidX
            /// throws IllegalStateException in both cases.
            /// </summary>
            public virtual void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);

            public virtual void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public virtual bool OnFailedToRecycleView(Java.Lang.Object holder) => false;

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            public void NotifyDataSetChanged() => Each(o => o.OnChanged());

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(o => o.OnItemRangeChanged(positionStart, itemCount, null));

            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Each(o => o.OnItemRangeChanged(positionStart, itemCount, payload));

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(o => o.OnItemRangeInserted(positionStart, itemCount));

            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(o => o.OnItemRangeRemoved(positionStart, itemCount));

            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(o => o.OnItemRangeMoved(fromPosition, toPosition, 1));

            /// <summary>
            /// Observers are called in the order they registered; AndroidX walks them from the last
            /// registered to the first.
            /// </summary>
            private void Each(Action<AdapterDataObserver> call)
            {
                foreach (var observer in _observers.ToArray())
                    call(observer);
            }

            public enum StateRestorationPolicy
            {
                Allow = 0,
                PreventWhenEmpty = 1,
                Prevent = 2,
            }
        }

        /// <summary>The holders of a recycler view: attached (children), scrap (between passes) and the pool.</summary>
        [Register("androidx/recyclerview/widget/RecyclerView$Recycler")]
        public sealed class Recycler : Java.Lang.Object
        {
            private readonly RecyclerView _view;
            private readonly List<ViewHolder> _scrap = new List<ViewHolder>();
            private readonly Dictionary<int, Queue<ViewHolder>> _pool = new Dictionary<int, Queue<ViewHolder>>();
            private readonly Dictionary<View, ViewHolder> _holders = new Dictionary<View, ViewHolder>();

            internal Recycler(RecyclerView view) => _view = view;

            internal List<ViewHolder> Attached { get; } = new List<ViewHolder>();

            internal ViewHolder HolderOf(View child) => child != null && _holders.TryGetValue(child, out var holder) ? holder : null;

            /// <summary>The view for an adapter position, bound: from the scrap, the pool, or a new holder.</summary>
            public View GetViewForPosition(int position)
            {
                var adapter = _view._adapter ?? throw new Java.Lang.IllegalStateException("No adapter attached");
                if (position < 0 || position >= adapter.ItemCount)
                    throw new Java.Lang.IndexOutOfBoundsException($"Invalid item position {position}({position}). Item count:{adapter.ItemCount}");
                var type = adapter.GetItemViewType(position);
                var holder = _scrap.FirstOrDefault(h => h.Position == position && h.ItemViewType == type) ?? _scrap.FirstOrDefault(h => h.ItemViewType == type);
                if (holder != null)
                {
                    _scrap.Remove(holder);
                }
                else if (_pool.TryGetValue(type, out var queue) && queue.Count > 0)
                {
                    holder = queue.Dequeue();
                }
                else
                {
                    holder = adapter.CreateViewHolder(_view, type);
                }
                holder.Owner = _view;
                _holders[holder.ItemView] = holder;
                adapter.BindViewHolder(holder, position);
                var layoutParams = holder.ItemView.LayoutParameters as LayoutParams
                    ?? new LayoutParams(holder.ItemView.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                layoutParams.Holder = holder;
                holder.ItemView.LayoutParameters = layoutParams;
                return holder.ItemView;
            }

            public void RecycleView(View view)
            {
                var holder = HolderOf(view);
                if (holder == null)
                    return;
                if (view.Parent == _view)
                    _view.RemoveView(view);
                Attached.Remove(holder);
                _scrap.Remove(holder);
                Recycle(holder);
            }

            public void Clear()
            {
                RecycleAll();
                _pool.Clear();
                _holders.Clear();
            }

            internal void Attach(View view, int index)
            {
                var holder = HolderOf(view);
                if (view.Parent == null)
                    _view.AddView(view, index);
                if (holder != null && !Attached.Contains(holder))
                {
                    Attached.Add(holder);
                    _view._adapter?.OnViewAttachedToWindow(holder);
                }
            }

            internal void ScrapAll()
            {
                foreach (var holder in Attached.ToArray())
                {
                    _view.RemoveView(holder.ItemView);
                    _view._adapter?.OnViewDetachedFromWindow(holder);
                    _scrap.Add(holder);
                }
                Attached.Clear();
            }

            internal void RecycleScrap()
            {
                foreach (var holder in _scrap.ToArray())
                    Recycle(holder);
                _scrap.Clear();
            }

            internal void RecycleAll()
            {
                ScrapAll();
                RecycleScrap();
            }

            private void Recycle(ViewHolder holder)
            {
                var adapter = _view._adapter;
                if (!holder.IsRecyclable)
                {
                    adapter?.OnFailedToRecycleView(holder);
                    return;
                }
                adapter?.OnViewRecycled(holder);
                holder.Position = NoPosition;
                // Each view type's queue grows without limit here; AndroidX's pool keeps at most
                // five holders per type by default.
                if (!_pool.TryGetValue(holder.ItemViewType, out var queue))
                    _pool[holder.ItemViewType] = queue = new Queue<ViewHolder>();
                queue.Enqueue(holder);
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$LayoutManager")]
        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager()
            {
            }

            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            internal RecyclerView RecyclerView { get; private set; }

            internal void SetRecyclerView(RecyclerView view) => RecyclerView = view;

            public int ChildCount => RecyclerView?.ChildCount ?? 0;

            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;

            public int Width => RecyclerView?.Width ?? 0;

            public int Height => RecyclerView?.Height ?? 0;

            public int PaddingLeft => RecyclerView?.PaddingLeft ?? 0;

            public int PaddingRight => RecyclerView?.PaddingRight ?? 0;

            public int PaddingTop => RecyclerView?.PaddingTop ?? 0;

            public int PaddingBottom => RecyclerView?.PaddingBottom ?? 0;

            private bool _autoMeasureEnabled = true;

            public virtual bool AutoMeasureEnabled
            {
                get => _autoMeasureEnabled;
                set => _autoMeasureEnabled = value;
            }

            public abstract LayoutParams GenerateDefaultLayoutParams();

            public virtual bool CheckLayoutParams(LayoutParams lp) => lp != null;

            public virtual bool SupportsPredictiveItemAnimations() => false;

            public virtual bool CanScrollHorizontally() => false;

            public virtual bool CanScrollVertically() => false;

            /// <summary>Lays out every adapter position (there is no screen edge to stop at).</summary>
            public virtual void OnLayoutChildren(Recycler recycler, State state)
            {
                for (var i = 0; i < state.ItemCount; i++)
                    AddView(recycler.GetViewForPosition(i));
            }

            public virtual int ScrollVerticallyBy(int dy, Recycler recycler, State state) => 0;

            public virtual void ScrollToPosition(int position)
            {
            }

            /// <summary>
            /// The default jumps to the position here; AndroidX's default only logs that
            /// SmoothScrollToPosition must be overridden.
            /// </summary>
            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) => ScrollToPosition(position);

            /// <summary>
            /// The scroller never runs in this stub: the list jumps straight to its target
            /// position.
            /// </summary>
            public void StartSmoothScroll(SmoothScroller smoothScroller) => ScrollToPosition(smoothScroller.TargetPosition);

            public void RequestLayout() => RecyclerView?.PostLayout();

            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);

            public int GetPosition(View view) => RecyclerView?.GetChildViewHolder(view)?.LayoutPosition ?? NoPosition;

            public int GetItemViewType(View view) => RecyclerView?.GetChildViewHolder(view)?.ItemViewType ?? 0;

            public void AddView(View child) => AddView(child, -1);

            public void AddView(View child, int index) => RecyclerView.Recycled.Attach(child, index);

            public void AttachView(View child) => AddView(child, -1);

            public void AttachView(View child, int index) => AddView(child, index);

            public void DetachView(View child) => RecyclerView?.RemoveView(child);

            public void RemoveView(View child) => RecyclerView?.RemoveView(child);

            public void DetachAndScrapAttachedViews(Recycler recycler) => recycler.ScrapAll();

            public void CalculateItemDecorationsForChild(View child, Rect outRect) => outRect.Set(0, 0, 0, 0);

            public int GetDecoratedMeasuredWidth(View child) => child.MeasuredWidth;

            public int GetDecoratedMeasuredHeight(View child) => child.MeasuredHeight;

            public int GetDecoratedLeft(View child) => child.Left;

            public int GetDecoratedTop(View child) => child.Top;

            public int GetDecoratedRight(View child) => child.Right;

            public int GetDecoratedBottom(View child) => child.Bottom;

            public void LayoutDecorated(View child, int left, int top, int right, int bottom) => child.Layout(left, top, right, bottom);

            public void OffsetChildrenVertical(int dy)
            {
                for (var i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);
                    child.Layout(child.Left, child.Top + dy, child.Right, child.Bottom + dy);
                }
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$SmoothScroller")]
        public abstract class SmoothScroller : Java.Lang.Object
        {
            public int TargetPosition { get; set; } = NoPosition;
        }
    }
}
