/*
 * Shows the checkout message for when spending points is unavailable, in the same way as the
 * no-points view. Constructors that take a Context inflate this widget's own layout and keep the
 * title TextView. Setup binds the view model's PointsNotAvailableText to that title through
 * AddLinkedText, and the binding is disposed with the lifecycle owner.
 */
using Lanmerio.Android.Extensions;
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Base.WidgetBases;
using EBind;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Android.Views;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews
{
    public class PointsViewSpendingUnavailable : ConstraintLayoutWidgetBase
    {
        private TextView _titleText = null;

        public PointsViewSpendingUnavailable(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PointsViewSpendingUnavailable(Context context) : base(context)
        {
            Initialize(context);
        }

        public PointsViewSpendingUnavailable(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public PointsViewSpendingUnavailable(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        public PointsViewSpendingUnavailable(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            var resourceId = Resource.Layout.CheckoutItem_Points_SpendingUnavailable;
            var view = Inflate(context, resourceId, this);

            // The title id is looked up inside the spending-unavailable layout inflated just
            // above.
            _titleText = view.FindViewById<TextView>(Resource.Id.item_points_no_points_title);

        }

        public void Setup(CheckoutViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            EBinding binding = new()
            {
                () => _titleText.AddLinkedText(viewModel.PointsNotAvailableText, null, false)
            };
            binding.AutoDisposeOnDestroy(viewLifecycleOwner);
        }
    }
}
