/*
 * Empty-state view that inflates its content layout into itself when built. Every public
 * constructor does only this, and styled attributes are passed to the base but not read.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Lanmerio.Android.Controls.EmptyView
{
    [Register("lanmerio.AisEmptyView")]
    public class AisEmptyView : LinearLayout
    {
        ImageView _qrCodeButton;
        TextView _moreButton;

        /// <summary>
        /// The JNI-handle constructor skips Initialize, so nothing is inflated on this path.
        /// </summary>
        protected AisEmptyView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public AisEmptyView(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public AisEmptyView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public AisEmptyView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        public AisEmptyView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            // With this as root, the layout's views are added as children of this LinearLayout.
            Inflate(context, Resource.Layout.layout_ais_empty_view, this);
        }
    }
}
