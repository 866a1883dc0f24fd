// Stand-in for the Android host (AndroidX ViewPager2: androidx.viewpager2.widget): a pager of
// full-width pages served by a RecyclerView adapter, as on Android (its pages live in an inner
// horizontal RecyclerView). Moving to a page reports it to the registered page-change callbacks.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AndroidX.ViewPager2.Widget
{
    [Register("androidx/viewpager2/widget/ViewPager2")]
    public sealed class ViewPager2 : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;
        public const int OffscreenPageLimitDefault = -1;

        private readonly RecyclerView.Widget.RecyclerView _recyclerView;
        private readonly List<OnPageChangeCallback> _callbacks = new List<OnPageChangeCallback>();
        private int _currentItem;
        private readonly object _process = Android.App.AndroidHost.Process;

        public ViewPager2(Context context) : this(context, null)
        {
        }

        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _recyclerView = new RecyclerView.Widget.RecyclerView(context);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
            AddView(_recyclerView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public RecyclerView.Widget.RecyclerView.Adapter Adapter
        {
            get => _recyclerView.GetAdapter();
            set
            {
                _recyclerView.SetAdapter(value);
                _currentItem = 0;
                if (value != null && value.ItemCount > 0)
                    Dispatch(callback => callback.OnPageSelected(0));
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// Any value is stored and none is used here, whereas ViewPager2 throws for values below 1
        /// other than OffscreenPageLimitDefault.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = OffscreenPageLimitDefault;

        public int ScrollState { get; private set; } = ScrollStateIdle;

        public IPageTransformer PageTransformer { get; private set; }

        /// <summary>
        /// smoothScroll is ignored: the three callbacks come at once and Settling is never
        /// reported, whereas ViewPager2 reports a smooth scroll as settling and sends its scrolled
        /// offsets as it runs.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            var count = Adapter?.ItemCount ?? 0;
            // A pager of an app process that has ended (a test's earlier app, whose timers still tick) no longer moves.
            if (count == 0 || _process != Android.App.AndroidHost.Process)
                return;
            item = Math.Clamp(item, 0, count - 1);
            if (item == _currentItem)
                return;
            _currentItem = item;
            _recyclerView.ScrollToPosition(item);
            Dispatch(callback => callback.OnPageScrolled(item, 0f, 0));
            Dispatch(callback => callback.OnPageSelected(item));
            Dispatch(callback => callback.OnPageScrollStateChanged(ScrollStateIdle));
        }

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => _callbacks.Add(callback);

        public void UnregisterOnPageChangeCallback(OnPageChangeCallback callback) => _callbacks.Remove(callback);

        /// <summary>
        /// The transformer is only stored and never called, whereas ViewPager2 calls it for each
        /// attached page as the pages scroll.
        /// </summary>
        public void SetPageTransformer(IPageTransformer transformer) => PageTransformer = transformer;

        private void Dispatch(Action<OnPageChangeCallback> call)
        {
            foreach (var callback in _callbacks.ToArray())
                call(callback);
        }

        [Register("androidx/viewpager2/widget/ViewPager2$OnPageChangeCallback")]
        public abstract class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public virtual void OnPageSelected(int position)
            {
            }

            public virtual void OnPageScrollStateChanged(int state)
            {
            }
        }

        [Register("androidx/viewpager2/widget/ViewPager2$PageTransformer")]
        public interface IPageTransformer : IJavaObject
        {
            void TransformPage(View page, float position);
        }
    }

    /// <summary>Keeps a margin between pages (on a screen it offsets each page by it while scrolling).</summary>
    [Register("androidx/viewpager2/widget/MarginPageTransformer")]
    public sealed class MarginPageTransformer : Java.Lang.Object, ViewPager2.IPageTransformer
    {
        public MarginPageTransformer(int marginPx)
        {
            MarginPx = marginPx;
        }

        public int MarginPx { get; }

        public void TransformPage(View page, float position)
        {
            page.TranslationX = -position * MarginPx;
        }
    }
}
