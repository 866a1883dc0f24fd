// Stand-in for the Android host (Material Components: com.google.android.material.card.MaterialCardView),
// a CardView.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Google.Android.Material.Card
{
    /// <summary>
    /// Adds nothing to CardView, unlike Material's card with its stroke and checked state.
    /// </summary>
    [Register("com/google/android/material/card/MaterialCardView")]
    public class MaterialCardView : AndroidX.CardView.Widget.CardView
    {
        public MaterialCardView(Context context) : base(context)
        {
        }

        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MaterialCardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MaterialCardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
