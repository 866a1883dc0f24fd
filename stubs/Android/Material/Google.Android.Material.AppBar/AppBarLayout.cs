// Stand-in for the Android host (Material Components: com.google.android.material.appbar.AppBarLayout),
// the collapsing app bar. There is no scrolling screen: it is expanded (offset 0) until SetExpanded(false)
// collapses it by its scroll range; each offset change goes to the offset listeners.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout")]
    public class AppBarLayout : LinearLayout
    {
        private readonly List<IOnOffsetChangedListener> _listeners = new List<IOnOffsetChangedListener>();
        private int _offset;

        public AppBarLayout(Context context) : base(context)
        {
        }

        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppBarLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppBarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>How far the bar can scroll away: the height of its children.</summary>
        public int TotalScrollRange
        {
            get
            {
                var range = 0;
                for (var i = 0; i < ChildCount; i++)
                    range += GetChildAt(i).Height;
                return range;
            }
        }

        public void AddOnOffsetChangedListener(IOnOffsetChangedListener listener)
        {
            if (listener != null && !_listeners.Contains(listener))
                _listeners.Add(listener);
        }

        public void RemoveOnOffsetChangedListener(IOnOffsetChangedListener listener) => _listeners.Remove(listener);

        public void SetExpanded(bool expanded) => SetExpanded(expanded, true);

        public void SetExpanded(bool expanded, bool animate)
        {
            var offset = expanded ? 0 : -TotalScrollRange;
            if (offset == _offset)
                return;
            _offset = offset;
            foreach (var listener in _listeners.ToArray())
                listener.OnOffsetChanged(this, offset);
        }

        [Register("com/google/android/material/appbar/AppBarLayout$OnOffsetChangedListener")]
        public interface IOnOffsetChangedListener : IJavaObject
        {
            void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset);
        }
    }
}
