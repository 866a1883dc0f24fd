/*
 * Adapts the shared order row for the home screen: the get-order button appears when pickup or
 * drive collection is possible, and the pay button uses its own label.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile.Orders
{
    public class HomeOrderItemViewModel : OrderItemViewModel
    {
        public HomeOrderItemViewModel(OrderListModel order, bool showHeader,
            Func<ProductModel, ICollection<IDisposable>, OrderItemProductItemViewModel> viewModelFactory,
            bool showNumberLongText = false) : base(order, showHeader, viewModelFactory, showNumberLongText)
        {
        }

        public override bool NeedToShowGetOrderButton => CanGetViaPickup || CanGetViaDrive;
        public override string PayLabel => "Оплатить заказ";
    }
}
