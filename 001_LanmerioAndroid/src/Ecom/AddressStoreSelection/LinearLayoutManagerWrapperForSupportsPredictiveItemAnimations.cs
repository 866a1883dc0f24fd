/*
 * Makes a LinearLayoutManager report no support for predictive item animations, which RecyclerView
 * uses to decide whether to run its pre-layout pass; all three constructors pass straight through
 * to the base.
 */
using Android.Content;
using Android.Util;

using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Ecom.AddressStoreSelection
{
    // https://stackoverflow.com/a/41232086
    public class LinearLayoutManagerWrapperForSupportsPredictiveItemAnimations : LinearLayoutManager
    {
        public LinearLayoutManagerWrapperForSupportsPredictiveItemAnimations(Context context) : base(context)
        {
        }

        public LinearLayoutManagerWrapperForSupportsPredictiveItemAnimations(Context context, int orientation,
            bool reverseLayout) : base(context, orientation, reverseLayout)
        {
        }

        public LinearLayoutManagerWrapperForSupportsPredictiveItemAnimations(Context context, IAttributeSet attrs,
            int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// This override is the only behaviour that differs from LinearLayoutManager.
        /// </summary>
        public override bool SupportsPredictiveItemAnimations() => false;
    }
}
