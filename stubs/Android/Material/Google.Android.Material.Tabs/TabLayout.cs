// Stand-in for the Android host (Material Components: com.google.android.material.tabs): the tab strip.
// As on Android, its first child is the strip holding one tab view per tab (a LinearLayout with weighted
// LinearLayout params); the TabItems of the layout file become its tabs, the first one selected. A tap on a
// tab's view selects it and tells the listeners. (On Android TabLayout is a HorizontalScrollView; here it is
// the FrameLayout that class extends.)
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    [Register("com/google/android/material/tabs/TabLayout")]
    public class TabLayout : FrameLayout
    {
        private readonly List<Tab> _tabs = new List<Tab>();
        private readonly LinearLayout _strip;
        private readonly List<IOnTabSelectedListener> _listeners = new List<IOnTabSelectedListener>();
        private Tab _selected;

        public TabLayout(Context context) : this(context, null)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _strip = new LinearLayout(context);
            base.AddView(_strip, -1, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }

        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>A TabItem from the layout file becomes a tab; other children are refused, as on Android.</summary>
        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (child is not TabItem item)
                throw new Java.Lang.IllegalArgumentException("Only TabItem instances can be added to TabLayout");
            AddTab(new Tab(this, item.Text));
        }

        private void AddTab(Tab tab)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            tab.View = new LinearLayout(Context);
            tab.View.AddView(new TextView(Context) { Text = tab.Text });
            tab.View.Click += (sender, e) => SelectTab(tab);
            _strip.AddView(tab.View, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1f));
            _selected ??= tab;
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) => _listeners.Add(listener);

        private void SelectTab(Tab tab)
        {
            var unselected = _selected;
            _selected = tab;
            foreach (var listener in _listeners.ToArray())
            {
                if (tab == unselected)
                {
                    listener.OnTabReselected(tab);
                    continue;
                }
                listener.OnTabUnselected(unselected);
                listener.OnTabSelected(tab);
            }
        }

        [Register("com/google/android/material/tabs/TabLayout$Tab")]
        public class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent, string text)
            {
                Parent = parent;
                Text = text;
            }

            public TabLayout Parent { get; }

            public string Text { get; set; }

            public int Position { get; internal set; }

            public LinearLayout View { get; internal set; }
        }

        [Register("com/google/android/material/tabs/TabLayout$OnTabSelectedListener")]
        public interface IOnTabSelectedListener : IJavaObject
        {
            void OnTabReselected(Tab tab);

            void OnTabSelected(Tab tab);

            void OnTabUnselected(Tab tab);
        }
    }

    /// <summary>A tab declared in a layout file (android:text); TabLayout turns it into a tab.</summary>
    [Register("com/google/android/material/tabs/TabItem")]
    public sealed class TabItem : View
    {
        public TabItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Text = LayoutInflater.ResolveText(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "text"));
        }

        public string Text { get; }
    }
}
