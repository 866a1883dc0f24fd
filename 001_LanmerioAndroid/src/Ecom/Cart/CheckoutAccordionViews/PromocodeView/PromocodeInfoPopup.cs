/*
 * Shows a popup with promo code information, anchored to a view, with a triangle pointer that
 * tracks the anchor's horizontal position. Show inflates the content, fills in the message and
 * measures it against the root view's size, then builds and shows the popup as a drop-down. The
 * constructor places the triangle once and again on every layout change of the anchor or the
 * content. It also dismisses the popup when PauseCommand fires. These handlers and the
 * subscription are collected in _closeDisposables, so Dismiss removes them all.
 */
using System;
using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Reactive.Linq;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Extensions;
using EBind;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews.PromocodeView
{
    sealed class PromocodeInfoPopup : PopupWindow
    {
        private CheckoutViewModel _viewModel;
        private View _atTopOf;
        private View _triangle;
        private View _contentTextContainer;

        /// <summary>
        /// Holds every handler and subscription made by the constructor; disposing it once releases
        /// them all together.
        /// </summary>
        private readonly CompositeDisposable _closeDisposables = new();

        public PromocodeInfoPopup(CheckoutViewModel viewModel, View atTopOf, View contentView, int width, int height) : base(contentView, width, height)
        {
            _viewModel = viewModel;
            _atTopOf = atTopOf;
            _triangle = contentView.RequireView<View>(Resource.Id.popup_promocode_info_triangle);
            _contentTextContainer = contentView.RequireView<View>(Resource.Id.popup_promocode_info_container);

            Focusable = true;
            OutsideTouchable = true;
            Touchable = true;

            LayoutTriangle();

            // Each handler is paired with its own removal, so disposing _closeDisposables
            // unsubscribes it from the anchor or the content.
            atTopOf.LayoutChange += new DisposableDelegate<EventHandler<View.LayoutChangeEventArgs>>((o, e) => LayoutTriangle(), eh => atTopOf.LayoutChange -= eh).AddTo(_closeDisposables);
            ContentView.LayoutChange += new DisposableDelegate<EventHandler<View.LayoutChangeEventArgs>>((o, e) => LayoutTriangle(), eh => ContentView.LayoutChange -= eh).AddTo(_closeDisposables);

            viewModel.PauseCommand
                .Subscribe(_ => Dismiss())
                .AddTo(_closeDisposables);
        }

        public override void Dismiss()
        {
            base.Dismiss();

            // After the first Dismiss the composite is disposed, so later calls release nothing
            // more.
            _closeDisposables.Dispose();
        }

        /// <summary>
        /// Moves the triangle so that its left edge lines up on screen with the anchor's left edge.
        /// It then shifts the text container so it stays over the triangle.
        /// </summary>
        private void LayoutTriangle()
        {
            int[] atLocation = new int[2];
            _atTopOf.GetLocationOnScreen(atLocation);
            var atX = atLocation[0];
            var atY = atLocation[1];

            var atTrianglePoint = atX;

            int[] trianglelocation = new int[2];
            _triangle.GetLocationOnScreen(trianglelocation);
            var trianglex = trianglelocation[0];
            var triangleY = trianglelocation[1];

            var triangleLeftRightDiff = trianglex;

            var layouParams = (ViewGroup.MarginLayoutParams)_triangle.LayoutParameters!;
            // The current margin is corrected by the on-screen gap between anchor and triangle,
            // e.g. margin 20, anchor x 300, triangle x 250 gives 70.
            int leftMargin = layouParams!.LeftMargin + atTrianglePoint - triangleLeftRightDiff;
            // Layout is only requested when the margin actually changes, so a layout pass that
            // leaves the triangle in place does not start another one.
            if (layouParams.LeftMargin != leftMargin)
            {
                layouParams.LeftMargin = leftMargin;
                _triangle.LayoutParameters = layouParams;
                _triangle.RequestLayout();
            }

            layouParams = (ViewGroup.MarginLayoutParams)_contentTextContainer.LayoutParameters!;
            // A container narrower than the triangle offset is moved so its right edge meets the
            // triangle's right edge, e.g. offset 300, triangle 20, container 200 gives margin 120
            // (ending at 320).
            if (_contentTextContainer.Width < leftMargin)
            {
                layouParams.LeftMargin = leftMargin + _triangle.Width - _contentTextContainer.Width;
            }
            else
            {
                layouParams.LeftMargin = 0;
            }

            _contentTextContainer.LayoutParameters = layouParams;
        }

        public static void Show(CheckoutViewModel viewModel, View atTopOf)
        {
            View rootView = atTopOf.RootView!;

            View popupContentView = LayoutInflater.From(atTopOf.Context)!.Inflate(Resource.Layout.popup_promocode_info, null, false)!;
            popupContentView.RequireView<TextView>(Resource.Id.popup_promocode_info_message).Text = viewModel.PromocodeInfo;
            // Width is forced to the root view's width and height is capped by it, so the popup is
            // created with the whole root width.
            popupContentView.Measure(
                View.MeasureSpec.MakeMeasureSpec(rootView.Width, MeasureSpecMode.Exactly),
                View.MeasureSpec.MakeMeasureSpec(rootView.Height, MeasureSpecMode.AtMost)
            );

            // Half the anchor height, positive from API 24 (N) and negative below it, e.g. height
            // 40 gives 20 or -20.
            int yOffset = atTopOf.Height / (Build.VERSION.SdkInt >= BuildVersionCodes.N ? 2 : -2);
            new PromocodeInfoPopup(viewModel, atTopOf, popupContentView, popupContentView.MeasuredWidth, popupContentView.MeasuredHeight)
                .ShowAsDropDown(atTopOf, -atTopOf.Width / 2, yOffset, GravityFlags.Right);
        }
    }
}
