// Stand-in for the Android host (AndroidX SwipeRefreshLayout: androidx.swiperefreshlayout.widget): the
// pull-to-refresh layout. It keeps Refreshing and its colours; a pull (the stand-in-only PerformRefresh)
// shows the spinner and calls the refresh listener, as the swipe gesture does.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.SwipeRefreshLayout.Widget
{
    [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout")]
    public class SwipeRefreshLayout : ViewGroup
    {
        private IOnRefreshListener _listener;

        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool Refreshing { get; set; }

        public int[] ColorSchemeResources { get; private set; }

        public void SetColorSchemeResources(params int[] colorResIds) => ColorSchemeResources = colorResIds;

        public void SetOnRefreshListener(IOnRefreshListener listener) => _listener = listener;

        /// <summary>Stand-in-only: the user's pull-to-refresh gesture.</summary>
        public void PerformRefresh()
        {
            if (!Enabled || Refreshing)
                return;
            Refreshing = true;
            _listener?.OnRefresh();
        }

        [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout$OnRefreshListener")]
        public interface IOnRefreshListener : IJavaObject
        {
            void OnRefresh();
        }
    }
}
