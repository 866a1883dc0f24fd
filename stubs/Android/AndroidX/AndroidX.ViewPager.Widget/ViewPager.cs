// Stand-in for the Android host (AndroidX ViewPager: androidx.viewpager.widget): the older pager and its
// PagerAdapter. Setting the adapter (or a data change) asks it for the current page and its neighbours,
// which the adapter adds to the pager; moving to a page raises PageSelected.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    [Register("androidx/viewpager/widget/ViewPager")]
    public class ViewPager : ViewGroup
    {
        private readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Pager = null;
                    foreach (var page in _pages)
                        _adapter.DestroyItem(this, page.Key, page.Value);
                    _pages.Clear();
                }
                _adapter = value;
                _currentItem = 0;
                if (_adapter == null)
                    return;
                _adapter.Pager = this;
                Populate();
            }
        }

        /// <summary>
        /// Any value is kept as set, so 0 instantiates only the current page and a negative value
        /// none, whereas ViewPager raises values below 1 to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// smoothScroll is ignored and the move is immediate, whereas ViewPager animates a smooth
        /// scroll.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0)
                return;
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item == _currentItem)
                return;
            _currentItem = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>Keeps the pages within OffscreenPageLimit of the current one instantiated.</summary>
        internal void Populate()
        {
            var count = _adapter.Count;
            if (_currentItem >= count)
                _currentItem = Math.Max(0, count - 1);
            var first = Math.Max(0, _currentItem - OffscreenPageLimit);
            var last = Math.Min(count - 1, _currentItem + OffscreenPageLimit);
            foreach (var position in new List<int>(_pages.Keys))
            {
                if (position < first || position > last)
                {
                    _adapter.DestroyItem(this, position, _pages[position]);
                    _pages.Remove(position);
                }
            }
            for (var position = first; position <= last; position++)
            {
                if (!_pages.ContainsKey(position))
                    _pages[position] = _adapter.InstantiateItem(this, position);
            }
        }

        internal void OnDataSetChanged()
        {
            // Every page is destroyed and instantiated again, whereas ViewPager asks the adapter's
            // GetItemPosition for each page and, by default, keeps them all.
            foreach (var page in _pages)
                _adapter.DestroyItem(this, page.Key, page.Value);
            _pages.Clear();
            Populate();
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) => Position = position;

            public int Position { get; }
        }
    }

    [Register("androidx/viewpager/widget/PagerAdapter")]
    public abstract class PagerAdapter : Java.Lang.Object
    {
        protected PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal ViewPager Pager { get; set; }

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new NotSupportedException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new NotSupportedException("Required method destroyItem was not overridden");

        public virtual void NotifyDataSetChanged() => Pager?.OnDataSetChanged();
    }
}
