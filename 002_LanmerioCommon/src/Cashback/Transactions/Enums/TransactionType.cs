using System.ComponentModel;

namespace Lanmerio.Common.Cashback.Transactions.Enums;

/// <summary>
/// Cashback wallet operation; the numeric value is what the service sends and filters by.
/// </summary>
public enum TransactionType
{
    [Description("Оплата")]
    Payment,

    [Description("Отмена оплаты")]
    PaymentCancel,

    [Description("Возврат")]
    Refund,

    [Description("Отмена возврата")]
    RefundCancel,

    [Description("Пополнение")]
    Topup,

    [Description("Отмена пополнения")]
    TopupCancel,

    [Description("Кешбэк")]
    CashBack,

    Apreg
}
