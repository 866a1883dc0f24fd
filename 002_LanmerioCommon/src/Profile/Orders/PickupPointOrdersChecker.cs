using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile.Orders;

public class PickupPointOrdersChecker
{
    /// <summary>
    /// True only when this order itself and more than countMoreThan orders in the list share
    /// pickup, ready status, store, delivery day and time; with the default of 1, that means at
    /// least two.
    /// </summary>
    public bool NeedToGroupOrdersByPickupPointAndStatus(OrderListModel order, LinkedList<OrderListModel> allOrders, int countMoreThan = 1)
    {
        // Если статус заказа - "Готов к выдаче", если метод получения - "Самовывоз"
        // и если количество заказов с таким статусом больше, чем countMoreThan, то нужно сгруппировать их в одну плашку
        var statusCondition = order.Status == CustomerStatus.ReadyToIssue;
        
        var deliveryMethodCondition = order.DeliveryMethod == DeliveryMethod.BySelf;
        
        // Only the day of the month is compared, so the 15th of two different months counts as the
        // same date.
        var countCondition = allOrders.Count(x => x.DeliveryDate.Day == order.DeliveryDate.Day && x.DeliveryTime.Equals(order.DeliveryTime) && x.StoreName == order.StoreName && x.Status == CustomerStatus.ReadyToIssue && x.DeliveryMethod == DeliveryMethod.BySelf) > countMoreThan;
        
        // A missing CollectOrder value counts as false, so such orders are never grouped.
        var collectOrderCondition = order.CollectOrder ?? false;
        
        var condition = statusCondition && deliveryMethodCondition && countCondition && collectOrderCondition;
        return condition;
    }
    
    /// <summary>
    /// Проверка, что заказ, который на данный момент со статусом "Готов к выдаче" и имеет метод получения "Самовывоз" в магазине currentOrder
    /// </summary>
    /// <param name="currentOrder">Текущий заказ, магазин которого мы проверяем</param>
    /// <param name="anotherOrder">Заказ, который мы проверяем на совпадение параметров с currentOrder</param>
    public bool IsReadyToIssueDeliveredBySelfOrderInThisStore(OrderListModel  currentOrder, OrderListModel  anotherOrder)
    {
        var statusCondition = anotherOrder.Status == CustomerStatus.ReadyToIssue;
        var deliveryMethodCondition = anotherOrder.DeliveryMethod == DeliveryMethod.BySelf;
        var storeCondition = anotherOrder.StoreName == currentOrder.StoreName;
        // As in the count above, only the day of month and exact time are compared.
        var deliveryDateTimeCondition = anotherOrder.DeliveryDate.Day == currentOrder.DeliveryDate.Day && anotherOrder.DeliveryTime.Equals(currentOrder.DeliveryTime);
        var collectOrderCondition = anotherOrder.CollectOrder ?? false;
        
        var condition = statusCondition && deliveryMethodCondition && storeCondition && deliveryDateTimeCondition && collectOrderCondition;
        return condition;
    }

    /// <summary>
    /// True when any card already holds an order with the same id.
    /// </summary>
    public bool OrderAlreadyAdded(List<List<OrderItemViewModel>> listsOfOrders, OrderListModel currentOrder)
    {
        if (listsOfOrders.Any(x => x.Any(y => y.OrderId == currentOrder.Id)))
        {
            return true;
        }
        return false;
    }
}
