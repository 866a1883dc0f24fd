/*
 * Extends the shared order row for the latest order, adding its header, a drive arrival button and
 * a receiving method derived from the delivery method.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Extensions;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile.Orders
{
    public class LastOrderViewModel : OrderItemViewModel
    {
        public UICommand OpenIsArrivedDialogCommand { get; } = new UICommand();

        public LastOrderViewModel(OrderListModel order, bool showHeader,
            Func<ProductModel, ICollection<IDisposable>, OrderItemProductItemViewModel> viewModelFactory) : base(order, showHeader, viewModelFactory, false)
        {
            // Runs after the base constructor, so PriceText is already set when it is passed to
            // the header.
            HeaderViewModel = new LastOrderHeaderViewModel(order, PriceText);
        }
        
        public LastOrderHeaderViewModel HeaderViewModel { get; }
        public string ReadyToReceiveDriveText => "Я на месте";

        public ReceivingMethod ReceivingMethod => Order.DeliveryMethod.ConvertToReceivingMethod();

        /// <summary>
        /// Shown only for drive orders that are ready to issue; pickup orders in the same status
        /// don't get the button.
        /// </summary>
        public bool IsReadyToReceiveButtonVisible =>
            Status == CustomerStatus.ReadyToIssue && Order.DeliveryMethod == DeliveryMethod.Drive;
    }
}
