// Stand-in for the CircleIndicator library (me.relex.circleindicator.CircleIndicator): a row of page dots.
// CreateIndicators makes one dot view per page and selects one; AnimatePageSelected moves the selection.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Me.Relex.CircleIndicatorLib
{
    [Register("me/relex/circleindicator/CircleIndicator")]
    public class CircleIndicator : LinearLayout
    {
        private int _lastPosition = -1;

        public CircleIndicator(Context context) : base(context)
        {
        }

        public CircleIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CircleIndicator(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected CircleIndicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void CreateIndicators(int count, int currentPosition)
        {
            RemoveAllViews();
            for (var i = 0; i < count; i++)
                AddView(new View(Context) { Selected = i == currentPosition });
            _lastPosition = count > 0 ? currentPosition : -1;
        }

        public void AnimatePageSelected(int position)
        {
            if (position == _lastPosition)
                return;
            var previous = GetChildAt(_lastPosition);
            if (previous != null)
                previous.Selected = false;
            var current = GetChildAt(position);
            if (current != null)
                current.Selected = true;
            _lastPosition = position;
        }
    }
}
