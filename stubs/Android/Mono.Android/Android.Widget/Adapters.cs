// Stand-in for the Android host (Mono.Android): adapter views (ListView, Spinner) and their adapters. When
// an adapter is set or notifies a change, the view asks it for its items (Count, GetView for each
// position) and holds the views it gets; the stand-in-only PerformItemClick / SetSelection raise
// ItemClick / ItemSelected. A tapped spinner shows its rows over the screen; a tapped row is selected.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register("android/widget/Adapter")]
    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    [Register("android/widget/ListAdapter")]
    public interface IListAdapter : IAdapter
    {
    }

    [Register("android/widget/SpinnerAdapter")]
    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    [Register("android/widget/BaseAdapter")]
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool HasStableIds => false;

        public void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);

        public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToArray())
                observer.OnChanged();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    [Register("android/widget/ArrayAdapter")]
    public class ArrayAdapter : BaseAdapter
    {
        private readonly System.Collections.IList _items;
        private readonly int _resource;

        public ArrayAdapter(Context context, int resource, System.Collections.IList objects)
        {
            Context = context;
            _resource = resource;
            _items = objects;
        }

        public Context Context { get; }

        public override int Count => _items.Count;

        public override Java.Lang.Object GetItem(int position) => _items[position] as Java.Lang.Object ?? new Java.Lang.String(_items[position]?.ToString());

        public override long GetItemId(int position) => position;

        internal object RawItem(int position) => _items[position];

        /// <summary>The item layout inflated; its TextView (or the layout itself) shows the item's text.</summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(_resource, parent, false);
            // Here the inflated layout is searched for its first TextView, which may be nested
            // anywhere inside it. Android instead throws when the layout is not itself a TextView
            // and no text view id was given.
            var text = view as TextView ?? FindText(view);
            if (text != null)
                text.Text = _items[position]?.ToString();
            return view;
        }

        private static TextView FindText(View view)
        {
            if (view is TextView text)
                return text;
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var found = FindText(group.GetChildAt(i));
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        private readonly IList<T> _list;

        public ArrayAdapter(Context context, int resource) : this(context, resource, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, (System.Collections.IList)(objects as System.Collections.IList ?? new List<T>(objects)))
        {
            _list = objects;
        }

        public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, (IList<T>)new List<T>(objects))
        {
        }

        public new T GetItem(int position) => _list[position];

        public void Add(T item)
        {
            _list.Add(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            _list.Clear();
            NotifyDataSetChanged();
        }
    }

    [Register("android/widget/AdapterView")]
    public abstract class AdapterView : ViewGroup
    {
        private IAdapter _adapter;
        private readonly Observer _observer;
        private int _selected = -1;

        protected AdapterView(Context context) : base(context) => _observer = new Observer(this);

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) => _observer = new Observer(this);

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) => _observer = new Observer(this);

        protected IAdapter RawAdapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                Populate();
            }
        }

        public int Count => _adapter?.Count ?? 0;

        /// <summary>The selected position; setting it selects that item (as SetSelection), for bindings that write it.</summary>
        public int SelectedItemPosition
        {
            get => _selected;
            set => SetSelection(value);
        }

        public Java.Lang.Object SelectedItem => _selected >= 0 && _selected < Count ? _adapter.GetItem(_selected) : null;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public virtual void SetSelection(int position)
        {
            if (position == _selected)
                return;
            _selected = position;
            // In this stub, ItemSelected or NothingSelected is raised at once inside this call.
            // Android delivers the selection callback later, after layout.
            if (position >= 0 && position < Count)
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, _adapter.GetItemId(position)));
            else
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        /// <summary>The item at the position tapped: ItemClick.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
                return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        /// <summary>Stand-in-only: the item at the position long-pressed: ItemLongClick.</summary>
        public bool PerformItemLongClick(int position)
        {
            var args = new ItemLongClickEventArgs(true, this, GetChildAt(position), position, _adapter?.GetItemId(position) ?? 0);
            ItemLongClick?.Invoke(this, args);
            return ItemLongClick != null && args.Handled;
        }

        private void Populate()
        {
            RemoveAllViews();
            if (_adapter == null)
                return;
            // Here a view is built for every item, and no old view is ever passed in for reuse.
            // Android's list views build only the rows on screen and recycle them as they scroll.
            for (var i = 0; i < _adapter.Count; i++)
                AddView(_adapter.GetView(i, null, this));
            if (_selected >= _adapter.Count)
                _selected = -1;
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly AdapterView _view;

            public Observer(AdapterView view) => _view = view;

            public override void OnChanged() => _view.Populate();
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) => Handled = handled;

            public bool Handled { get; set; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
            }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) => Parent = parent;

            public AdapterView Parent { get; }
        }
    }

    [Register("android/widget/AbsListView")]
    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// This stub does nothing. In Android it smoothly scrolls the list to the position.
        /// </summary>
        public void SmoothScrollToPosition(int position)
        {
        }
    }

    [Register("android/widget/ListView")]
    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        public int DividerHeight { get; set; }
    }

    [Register("android/widget/AbsSpinner")]
    public abstract class AbsSpinner : AdapterView
    {
        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ISpinnerAdapter Adapter
        {
            get => (ISpinnerAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        public void SetSelection(int position, bool animate) => SetSelection(position);
    }

    [Register("android/widget/Spinner")]
    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The defStyleAttr argument is ignored here, unlike Android, which applies that style.
        /// </summary>
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool OnTouchEvent(MotionEvent e) => e.Action != MotionEventActions.Up || PerformClick();

        /// <summary>A tap shows the rows (the adapter's drop-down views) in a window over the screen; a tap on a row selects it and closes them.</summary>
        public override bool PerformClick()
        {
            // In this stub the rows always open in a dialog window. An Android spinner defaults to
            // a drop-down popup anchored to the spinner.
            var window = new Android.App.Dialog(Context);
            var rows = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            for (var i = 0; i < Count; i++)
            {
                var position = i;
                var row = Adapter.GetDropDownView(i, null, rows);
                row.Click += (sender, args) =>
                {
                    SetSelection(position);
                    window.Dismiss();
                };
                rows.AddView(row);
            }
            window.SetContentView(rows);
            window.Show();
            return true;
        }
    }
}

namespace Android.Database
{
    [Register("android/database/DataSetObserver")]
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }
    }
}
