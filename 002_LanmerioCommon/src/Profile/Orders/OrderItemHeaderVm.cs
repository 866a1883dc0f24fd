/*
 * Builds the display texts for an order header from either a list-level order or a full order
 * model, so both screens share one set of read-only properties. The two constructors differ only
 * in where the change flag and the delivery time are read from.
 */
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Extensions;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile.Orders;

public class OrderItemHeaderVm
{
    public OrderItemHeaderVm(OrderListModel order, bool showNumberLongText = false)
    {
        Status = order.Status;
        NumberText = showNumberLongText ? $"Заказ №{order.Number}" : $"№{order.Number}";
        StatusText = order.Status.ConvertToString();
        CreatedAtString = $"от {order.CreatedAt.ToLongDateWithFullMonth()}";
        IsChangedLabelText = order.HasChanges ? "Есть изменения" : null;
        DeliveryTimeText = order.DeliveryTime;
    }

    public OrderItemHeaderVm(OrderModel order, bool showNumberLongText = false)
    {
        Status = order.Status;
        NumberText = showNumberLongText ? $"Заказ №{order.Number}" : $"№{order.Number}";
        StatusText = order.Status.ConvertToString();
        CreatedAtString = $"от {order.CreatedAt.ToLongDateWithFullMonth()}";
        // Here the label appears when at least one product in the delivery reports changes; an
        // empty product list gives null, so no label is shown.
        IsChangedLabelText = order.Delivery.Products.Any(p => p.HasChanges) ? "Есть изменения" : null;
        DeliveryTimeText = order.Delivery.DeliveryTime;
    }

    public CustomerStatus Status { get; }
    public string NumberText { get; }
    public string StatusText { get; }
    public string CreatedAtString { get; }
    public string IsChangedLabelText { get; }
    public virtual string DeliveryTimeText { get; }
}
