/*
 * Wraps one order from the order list as a row view model. Most texts are computed once in the
 * constructor, while status flags, labels and links read the wrapped order on every access. The
 * constructor stores the order, builds one product view model per ordered product through the
 * injected factory, then unpacks the tuple from GetFields, which also creates the header view
 * model. Dates use a fixed Russian culture, and every delivery-method label comes from
 * GetDeliveryMethod.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Extensions;
using Lanmerio.Common.Profile.Orders.Models;
using System.Globalization;

namespace Lanmerio.Common.Profile.Orders;

public class OrderItemViewModel : BaseItemViewModel
{
    /// <summary>
    /// Fixed culture, so month names and date formatting do not follow the device culture.
    /// </summary>
    private readonly CultureInfo _dateCulture = new("ru-RU");
    private readonly NumberFormatInfo _priceFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();

    
    public OrderItemViewModel(
        OrderListModel order, 
        bool showHeader,
        Func<ProductModel, 
        ICollection<IDisposable>, 
        OrderItemProductItemViewModel> viewModelFactory,
        bool showNumberLongText = false)
    {
        Order = order;
        IsShowHeader = showHeader;
        // Order must be assigned before this line and before GetFields, since both read it. The
        // base Disposables collection is passed to the factory along with each product.
        Products.AddRange(Order.Products.Select(c => viewModelFactory(c, Disposables)));

        (DateHeader, ReceiveMethodShopDateTimeText, ReceiveDateAndTimeText, ShopDateTimeText, PriceText,
            StoreAddress, PickupPointDescription, (CountOfProductsText, HeaderViewModel))
            = GetFields(showNumberLongText);

        // An order whose delivery method is outside the four mapped values makes the constructor
        // throw here.
        ReceiveMethodText = GetDeliveryMethod(order.DeliveryMethod);
    }

    public OrderListModel Order { get; }
    public DateTime CreatedAt => Order.CreatedAt;
    public bool AwaitingPayment => Order.AwaitingPayment;
    public bool CollectOrder => Order.CollectOrder ?? false;
    public bool IsShowHeader { get; }
    public int OrderId => Order.Id;
    public bool HasChanges => Order.HasChanges;
    public string OrderNumberText => $"Заказ №{Order.Number}";
    public string DateHeader { get; }

    public OrderItemHeaderVm HeaderViewModel { get; }

    public string BySelfDateTimeText => Order.DeliveryDate.ToString("dd.MM.yyyy", _dateCulture);
    
    public string ReceiveMethodShopDateTimeText { get; }
    public string ReceiveDateAndTimeText { get; }
    public string ReceiveMethodText { get; }
    public string ShopDateTimeText { get; }
    public string CountOfProductsText { get; }
    public string PriceText { get; }
    public CustomerStatus Status => Order.Status;
    public string DetailLabel => "••• Детали";
    public bool PaymentAvailable => Order.AwaitingPayment;
    public virtual string PayLabel => "Оплатить";
    public string ReadyToReceiveButtonText => Order.DeliveryMethod != DeliveryMethod.Drive ? "Забрать заказ" : "Я на месте";
    public string HasChangesLabel => "Есть изменения";
    public string? PaymentUrl => Order.PaymentUrl;
    public string StoreName => Order.StoreName;
    /// <summary>
    /// Delivery and express delivery show the delivery address; every other method shows the store
    /// name after a fixed prefix.
    /// </summary>
    public string DeliveryTypeAndAddressString =>
        Order.DeliveryMethod is DeliveryMethod.Delivery or DeliveryMethod.ExpressDelivery
            ? $"{GetDeliveryMethod(Order.DeliveryMethod)}: {Order.DeliveryAddress}"
            : $"{GetDeliveryMethod(Order.DeliveryMethod)}: АШАН {Order.StoreName}";
    public string StoreAddress { get; }

    public string PickupPointDescription { get; }
    public int MaxProductsToDisplay
    {
        get { return 5; }
    }
    public string? PlusNProductsText
    {
        get
        {
            // Example: with 7 products this gives 7 - 5 + 1 = "+3"; with 5 or fewer it returns
            // null, so there is no badge text.
            if (Products.Count() > MaxProductsToDisplay)
            {
                var remainingProducts = Products.Count() - MaxProductsToDisplay + 1;
                return $"+{remainingProducts}";
            }

            return null;
        }
    }
    
    public ObservableRangeCollection<OrderItemProductItemViewModel> Products { get; } = new();
    public List<string> PickupPointImageUrls => Order.PickupPointImageUrls;

    /// <summary>
    /// The base NeedToShowGetOrderButton uses only CanGetViaPickup, which also requires
    /// CollectOrder to be true, with null treated as false.
    /// </summary>
    protected bool CanGetViaDrive => Order.Status == CustomerStatus.ReadyToIssue &&
                                     Order.DeliveryMethod == DeliveryMethod.Drive;

    protected bool CanGetViaPickup => Order.Status == CustomerStatus.ReadyToIssue &&
                                     Order.DeliveryMethod == DeliveryMethod.BySelf &&
                                     (Order.CollectOrder ?? false);
    public virtual bool NeedToShowGetOrderButton => CanGetViaPickup;
    
    /// <summary>
    /// The constructor deconstructs this tuple by position, so element names need not match
    /// properties: shopDateTimeText goes to ReceiveMethodShopDateTimeText, orderDateTimeText to
    /// ReceiveDateAndTimeText, and deliveryDataTextLong to ShopDateTimeText.
    /// </summary>
    private (string dateHeader, string shopDateTimeText, string orderDateTimeText, string deliveryDataTextLong,
        string priceText, string storeAddress, string pickupPointDescription,
        (string countOfProductsText, OrderItemHeaderVm header)) GetFields(bool showNumberLongText)
    {
        // Produces the month name and year in the fixed culture, then applies FirstCharToUpper to
        // the result.
        var dateHeader = $"{Order.CreatedAt.ToString("MMMM, yyyy", _dateCulture)!.FirstCharToUpper()}";
        var shopDateTimeText = $"{GetDeliveryMethod(Order.DeliveryMethod)} {Order.StoreName} • {Order.DeliveryDate.ToString("dd.MM.yyyy", _dateCulture)} • {Order.DeliveryTime}";
        var orderDateTimeText = Order.DeliveryDate.ToString("dd.MM.yyyy", _dateCulture) +
                                " • " +
                                Order.DeliveryTime;
            
        var deliveryDataTextLong = $"{Order.StoreName} • {Order.DeliveryDate.ToString("dd.MM.yyyy", _dateCulture)} • {Order.DeliveryTime}";

        // A whole price such as 150.00 has a fraction of 0, which is below 0.01, so it prints with
        // C0; 150.50 has 0.50 and prints with C2. Both use the current culture's currency format.
        var priceFormatInfo = Order.Price - Math.Truncate(Order.Price) < (decimal)0.01
            ? $"{Order.Price:C0}"
            : $"{Order.Price:C2}";

        return (dateHeader,
            shopDateTimeText,
            orderDateTimeText,
            deliveryDataTextLong,
            priceFormatInfo,
            Order.StoreAddress ?? string.Empty,
            Order.PickupPointDescription ?? string.Empty,
            ($"{Order.Products.Count} {GrammarHelper.DeclineNoun(Order.Qty, "товар", "товара", "товаров")}",
                new OrderItemHeaderVm(Order, showNumberLongText)));
    }

    /// <summary>
    /// Shared by the constructor, DeliveryTypeAndAddressString and GetFields; the exception message
    /// carries the enum value's name.
    /// </summary>
    private static string GetDeliveryMethod(DeliveryMethod deliveryMethod) => deliveryMethod switch
    {
        DeliveryMethod.Delivery => "Доставка",
        DeliveryMethod.BySelf => "Самовывоз",
        DeliveryMethod.Drive => "Авто",
        DeliveryMethod.ExpressDelivery => "Экспресс",
        _ => throw new ArgumentOutOfRangeException(nameof(deliveryMethod), deliveryMethod.ToString())
    };
}
