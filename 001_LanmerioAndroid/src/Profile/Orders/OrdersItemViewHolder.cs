/*
 * Binds one orders list row to a group of order item view models. The row's texts, buttons and
 * header come from the first item in the group. DoBind fills the views, installs a new product
 * image adapter and then replaces the previous bind's subscriptions, so a recycled holder runs
 * each handler once. The get-orders and pay buttons pass the whole group to the orders view model.
 * Taps on a product image, or on the image strip, open details of the first item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Android.Content.Res;
using Android.Text;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Profile.Orders.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile.Orders.Enums;
using Google.Android.Material.Button;
using JetBrains.Annotations;
using ImageView = Android.Widget.ImageView;

namespace Lanmerio.Android.Profile.Orders
{
    public class OrdersItemViewHolder : CachingViewHolder
    {
        private readonly OrdersViewModel _ordersViewModel;
        private readonly OrdersItemHeaderLayout _headerLayout;
        private readonly TextView _deliveryDateTextView;
        private readonly TextView _priceTextView;
        private readonly TextView _dateHeader;
        private readonly TextView _detailsTextView;
        private readonly RecyclerView _productsRecyclerView;
        private readonly MaterialButton _getOrdersButton;
        private readonly TextView _ordersItemCount;
        private readonly MaterialButton _payButton;
        private OrderItemViewModel _item;
        private List<OrderItemViewModel> _orderItemViewModels;
        /// <summary>
        /// Holds the subscriptions made by the latest DoBind: the two button bindings and the strip
        /// touch handler. They are disposed and cleared before the next bind adds its own.
        /// </summary>
        private readonly List<IDisposable> _reuseDisposable = new List<IDisposable>();

        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java object. This constructor
        /// assigns no fields, so the view references stay null.
        /// </summary>
        public OrdersItemViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Looks up every child view once, so later binds reuse these references. The header uses
        /// RequireView; the other views use FindViewById.
        /// </summary>
        public OrdersItemViewHolder(View itemView, OrdersViewModel ordersViewModel)
            : base(itemView)
        {
            _ordersViewModel = ordersViewModel;
            _headerLayout = itemView.RequireView<OrdersItemHeaderLayout>(Resource.Id.headerLayout);
            _deliveryDateTextView = itemView.FindViewById<TextView>(Resource.Id.deliveryDateTextView);
            _priceTextView = itemView.FindViewById<TextView>(Resource.Id.priceTextView);
            _dateHeader = itemView.FindViewById<TextView>(Resource.Id.heading_date);
            _detailsTextView = itemView.FindViewById<TextView>(Resource.Id.detailsTextView);
            _ordersItemCount = itemView.FindViewById<TextView>(Resource.Id.ordersItemCount);
            _getOrdersButton = itemView.FindViewById<MaterialButton>(Resource.Id.getOrdersButton);
            _payButton = itemView.FindViewById<MaterialButton>(Resource.Id.btnOrderPayAgain);
            _productsRecyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.productImagesRecyclerView);
        }

        /// <summary>
        /// The group must not be empty, because First() throws on an empty list. The list reference
        /// is kept so the click handlers read the group at click time.
        /// </summary>
        public void DoBind(List<OrderItemViewModel> orderItemViewModels, CompositeDisposable disposable)
        {
            _orderItemViewModels = orderItemViewModels;
            _item = _orderItemViewModels.First();

            // The button is shown only when both hold. For example, CollectOrder true with status
            // Paid hides it, and so does status CustomerConfirm with CollectOrder false.
            _getOrdersButton.Visibility =
              Converter.BoolToVisible(_item.CollectOrder && _item.Status == CustomerStatus.CustomerConfirm);

            _payButton.Visibility = Converter.BoolToVisible(_item.PaymentAvailable);
            _payButton.Text = _item.PayLabel;

            _deliveryDateTextView.Text = _item.ReceiveMethodShopDateTimeText;
            _priceTextView.Text = _item.PriceText;
            _detailsTextView.Text = _item.DetailLabel;
            _ordersItemCount.Text = _item.CountOfProductsText;

            // Заголовочная ячейка с датой.
            _dateHeader.Text = _item.DateHeader;
            _dateHeader.Visibility = _item.IsShowHeader ? ViewStates.Visible : ViewStates.Gone;

            _headerLayout.Bind(_item.HeaderViewModel, true);

            // A new adapter is built on every bind, so a recycled holder shows this group's
            // products and not the previous group's.
            var ordersAdapter = new ObservableRecyclerAdapter<OrderItemProductItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.OrderProductItem,
                DataSource = _item.Products,
                BindViewHolderDelegate = OnBindOrderProduct,
                ClickCallback = OnClickCallback
            };
            _productsRecyclerView.SetAdapter(ordersAdapter);

            // Without this step, each rebind of a recycled holder would add another set of
            // handlers, and one click would fire once per past bind.
            _reuseDisposable.ForEach(d => d.Dispose());
            _reuseDisposable.Clear();

            // Both bindings pass the whole group to the view model, not only the first item.
            new EBind.EBinding
            {
                {
                    _getOrdersButton, nameof(_getOrdersButton.Click),
                    () => _ordersViewModel.OnGetOrderClick(_orderItemViewModels)
                },
                { _payButton, nameof(_payButton.Click), () => _ordersViewModel.PayCommand.Trigger(_orderItemViewModels) }
            }.AddTo(_reuseDisposable);
            _productsRecyclerView.Touch += OnProductsTouch;
            // Removes the same handler on the next rebind, so the strip keeps a single touch
            // subscription.
            _reuseDisposable.Add(Disposable.Create(() => _productsRecyclerView.Touch -= OnProductsTouch));
        }

        private void OnProductsTouch(object sender, View.TouchEventArgs e)
        {
            // Leaving Handled false lets the RecyclerView still scroll and still deliver product
            // clicks to its adapter.
            e.Handled = false;
            // A finger lift counts as a tap only while the strip is idle. A lift that ends a drag
            // happens while the strip is still scrolling, so it does not navigate.
            if (e.Event?.Action == MotionEventActions.Up
                && _productsRecyclerView.ScrollState == RecyclerView.ScrollStateIdle)
            {
                NavigateToOrderDetails();
            }
        }

        /// <summary>
        /// Ignores the holder, model and position; any product tap leads to the same group-level
        /// navigation.
        /// </summary>
        private void OnClickCallback(CachingViewHolder vh, OrderItemProductItemViewModel vm, int pos) =>
            NavigateToOrderDetails();

        /// <summary>
        /// Tapping a product image, or a touch on the image strip that ends without a scroll, opens
        /// details of the first item in the group.
        /// </summary>
        private void NavigateToOrderDetails() =>
            _ordersViewModel.NavigateToDetails(_orderItemViewModels.First());

        private void OnBindOrderProduct(
            CachingViewHolder viewHolder, OrderItemProductItemViewModel item,
            int position, CompositeDisposable disposable)
        {
            // With a null or empty path, the recycled image view is left as it was.
            var imageView = viewHolder.FindCachedView<ImageView>(Resource.Id.imageView);

            if (!string.IsNullOrEmpty(item.ImagePath))
            {           
                imageView.FromUrl(item.ImagePath, false);
            }
        }
    }
}
