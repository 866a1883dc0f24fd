namespace Lanmerio.Common.Profile.Orders.Enums;

/// <summary>
/// Values start at 1, so 0 (the default) is not a named status. The numbers must match the server's
/// codes.
/// </summary>
public enum CustomerStatus
{
    InForm          = 1, // Новый
    InProcessBuild  = 2, // В сборке
    OnWay           = 3, // В пути
    Delivered       = 4, // Доставлен
    ReadyToIssue    = 5, // Выдачa
    Completed       = 6, // Обработан
    Canceled        = 7, // Отменен
    Takeout         = 8, // Выдан
    // The head colours two statuses that the server sends no code for.
    CustomerCanceled,
    Paid,
    // The statuses under the names the head uses.
    NewOrder         = InForm,
    InProcess        = InProcessBuild,
    CourierDelivered = Delivered,
    CustomerConfirm  = ReadyToIssue,
    OrderCompleted   = Completed,
    OrderCanceled    = Canceled,
}
