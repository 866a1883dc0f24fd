/*
 * Fills one home-screen order card from an OrderItemViewModel and routes its three taps to the
 * shared OrdersHomeViewModel. The constructor finds the five child views once. DoBind runs each
 * time the holder shows an order: it sets the texts and button visibility, then adds the click
 * bindings. Those bindings go into the CompositeDisposable the caller passes, so the caller
 * decides when they are released.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Home;
using Lanmerio.Common.Profile.Orders;
using EBind;

namespace Lanmerio.Android.Profile.Orders;

/// <summary>
/// An order card of the home screen: number, receive method and price, with the buttons to get
/// or pay the order; a tap on the card opens the order.
/// </summary>
public class MultiOrdersHomeItemViewHolder : CachingViewHolder
{
    private readonly HomeViewModel _homeViewModel;
    private readonly TextView _numberText;
    private readonly TextView _receiveText;
    private readonly TextView _priceText;
    private readonly Button _getButton;
    private readonly Button _payButton;

    public MultiOrdersHomeItemViewHolder(View itemView, Context context, HomeViewModel homeViewModel) : base(itemView)
    {
        _homeViewModel = homeViewModel;
        // The null-forgiving lookups require the item layout to contain all five ids; a missing id
        // leaves a null field that fails only later, in DoBind.
        _numberText = itemView.FindViewById<TextView>(Resource.Id.homeOrderNumberText)!;
        _receiveText = itemView.FindViewById<TextView>(Resource.Id.homeOrderReceiveText)!;
        _priceText = itemView.FindViewById<TextView>(Resource.Id.homeOrderPriceText)!;
        _getButton = itemView.FindViewById<Button>(Resource.Id.homeOrderGetButton)!;
        _payButton = itemView.FindViewById<Button>(Resource.Id.homeOrderPayButton)!;
    }

    public void DoBind(OrderItemViewModel order, CompositeDisposable disposable)
    {
        // The get and pay actions take a list of orders, so this card hands them a one-item list
        // holding just its own order.
        var orders = new List<OrderItemViewModel> { order };
        // Read once per bind; the three click lambdas below capture this instance and the order
        // passed in.
        var ordersViewModel = _homeViewModel.OrdersHomeViewModel;

        _numberText.Text = order.OrderNumberText;
        _receiveText.Text = order.ReceiveMethodShopDateTimeText;
        _priceText.Text = order.PriceText;
        _getButton.Text = order.ReadyToReceiveButtonText;
        _getButton.Visibility = Converter.BoolToVisible(order.NeedToShowGetOrderButton);
        _payButton.Text = order.PayLabel;
        _payButton.Visibility = Converter.BoolToVisible(order.PaymentAvailable);

        // The card tap opens details by the order's id, while both buttons pass the list built
        // above.
        new EBinding
        {
            { ItemView, nameof(ItemView.Click), () => ordersViewModel.OpenDetailsById(order.Order.Id) },
            { _getButton, nameof(_getButton.Click), () => ordersViewModel.OnGetOrderClick(orders) },
            { _payButton, nameof(_payButton.Click), () => ordersViewModel.PayCommand.Trigger(orders) }
        }.AddTo(disposable);
    }
}
