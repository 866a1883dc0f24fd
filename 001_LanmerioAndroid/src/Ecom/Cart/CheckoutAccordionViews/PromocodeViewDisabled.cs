/*
 * Shows the promo code row when it is collapsed or disabled. Each constructor that takes a Context
 * inflates the layout and keeps both the inflated view and its title. Setup sets the title once
 * from the view model. It binds clicks on the inflated view to OnPromocodeAdd, and that binding is
 * disposed when the lifecycle owner is destroyed. Later changes to PromocodeTitle are not
 * reflected in the title.
 */
using System;
using Android.Util;
using Android.Widget;
using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Base.WidgetBases;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Android.Base;
using Android.Views;
using EBind;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews
{
    public class PromocodeViewDisabled : ConstraintLayoutWidgetBase
    {
        private global::Android.Views.View _view = null;
        private TextView _titleText = null;
        private global::Android.Views.View _plusButton = null;

        public PromocodeViewDisabled(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PromocodeViewDisabled(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public PromocodeViewDisabled(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        public PromocodeViewDisabled(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context);
        }

        public PromocodeViewDisabled(Context context) : base(context)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            var resourceId = Resource.Layout.CheckoutItem_PromocodeDisabled;
            // The inflated view is kept in a field because Setup attaches the click handler to it
            // instead of to a child.
            _view = Inflate(context, resourceId, this);

            _titleText = _view.FindViewById<TextView>(Resource.Id.item_promocode_disabled_title);
        }

        public void Setup(CheckoutViewModel viewModel, ILifecycleOwner lifecycleOwner)
        {
            _titleText.Text = viewModel.PromocodeTitle;

            EBinding binding = new()
            {
                { _view, nameof(_view.Click), viewModel.OnPromocodeAdd }
            };

            binding.AutoDisposeOnDestroy(lifecycleOwner);
        }
    }
}
