/*
 * Renders the points-payment section in its inactive state. It shows the title, the available and
 * burnable points and an info button, and has no amount input. Initialize inflates the layout and
 * caches the child views; Setup then binds them to a CheckoutViewModel with EBind and disposes the
 * binding when the lifecycle owner is destroyed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Base.WidgetBases;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using EBind;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews
{
    public class PointsViewDisabled : ConstraintLayoutWidgetBase
    {
        private View _view = null!;
        private TextView _titleText = null!;
        private TextView _availableText = null!;
        private TextView _burningText = null!;
        private View _plusButton = null!;

        private ImageView _infoButton = null!;

        /// <summary>
        /// This constructor does not call Initialize, so the cached fields stay unassigned for
        /// views created from a handle.
        /// </summary>
        public PointsViewDisabled(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public PointsViewDisabled(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public PointsViewDisabled(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public PointsViewDisabled(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        public PointsViewDisabled(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context);
        }

        public void Initialize(Context context)
        {
            var resourceId = Resource.Layout.points_view_disabled;
            // The inflated root is kept in a field because Setup binds its Click event.
            _view = View.Inflate(context, resourceId, this)!;

            _titleText = _view.FindViewById<TextView>(Resource.Id.points_title_text)!;
            _availableText = _view.FindViewById<TextView>(Resource.Id.points_available_text)!;
            _burningText = _view.FindViewById<TextView>(Resource.Id.points_burning_text)!;
            _infoButton = _view.FindViewById<ImageView>(Resource.Id.points_info_button)!;
        }

        public void Setup(CheckoutViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            // The title is assigned once here rather than bound, so later title changes in the
            // model are not shown.
            _titleText.Text = viewModel.PointsPaymentTitle;

            new EBinding()
                .Add(() => _availableText!.Text == viewModel.PointsAvailableText)
                .Add(() => _burningText!.Text == viewModel.PointsBurnableText)
                .Add(() => _infoButton!.Visibility == Converter.BoolToVisible(viewModel.IsAdultWarningVisible))
                .Add(_infoButton, nameof(_infoButton.Click), viewModel.OnPointsPaymentInfoClick)
                .Add(_view, nameof(_plusButton.Click), viewModel.OnPointsPaymentAdd)
                .AutoDisposeOnDestroy(viewLifecycleOwner);
        }
    }
}
