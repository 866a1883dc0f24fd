/*
 * ConstraintLayout that inflates its inner snackbar layout into itself and exposes the message
 * label and icon for the snackbar to fill. It is registered under a Java name so layouts can refer
 * to it.
 */
using Android.Content;
using AndroidX.ConstraintLayout.Widget;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;
using System;

namespace Lanmerio.Android.Common.UiUtils
{
    [Register("lanmerio.LanmerioSnackbarView")]
    public class LanmerioSnackbarView : ConstraintLayout
    {
        /// <summary>
        /// Used when wrapping an existing Java instance; it does not inflate, so MessageLabel and
        /// IconImage stay null on this path.
        /// </summary>
        protected LanmerioSnackbarView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public LanmerioSnackbarView(Context context) : this(context, null)
        {
        }

        public LanmerioSnackbarView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public LanmerioSnackbarView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.snack_bar_inner_lanmerio, this, true);
            MessageLabel = FindViewById<TextView>(Resource.Id.title_label);
            IconImage = FindViewById<ImageView>(Resource.Id.icon_image);
        }

        public TextView MessageLabel { get; }

        public ImageView IconImage { get; }

        public override bool ClipToPadding => false;
    }
}
