/*
 * A horizontal, clickable row built in code: a text view that stretches over the free width, then
 * a right-pointing chevron image. Text reads and writes that text view, and Hide collapses the
 * whole row.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// A tappable row that leads to another screen: its title and a chevron. Views declared
    /// inside it in a layout (a badge, say) are added after them.
    /// </summary>
    public class NavigationCellView : LinearLayout
    {
        private TextView _titleView;

        public NavigationCellView(Context context) : base(context)
        {
            Init(context);
        }

        public NavigationCellView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public NavigationCellView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        /// <summary>
        /// Wraps an existing Java object and runs no Init, so no title or chevron is built here.
        /// </summary>
        protected NavigationCellView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Text
        {
            get => _titleView.Text;
            set => _titleView.Text = value;
        }

        public void Hide()
        {
            // Gone, unlike Invisible, also gives the row's space back to the layout.
            Visibility = ViewStates.Gone;
        }

        private void Init(Context context)
        {
            Orientation = Orientation.Horizontal;
            Clickable = true;

            _titleView = new TextView(context);
            // Width 0 with weight 1 gives the title all the width the chevron leaves: in a
            // 360-pixel row with a 24-pixel chevron, the title gets 336. Index 0 keeps it first.
            AddView(_titleView, 0, new LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));

            var chevron = new ImageView(context);
            chevron.SetImageResource(Resource.Drawable.ic_shevron_right_small);
            AddView(chevron, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
        }
    }
}
