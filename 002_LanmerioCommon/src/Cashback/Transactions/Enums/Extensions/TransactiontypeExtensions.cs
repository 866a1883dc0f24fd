/*
 * Turns a transaction type and amount into signed, display-ready text.
 */
using System;
namespace Lanmerio.Common.Cashback.Transactions.Enums.Extensions;

public static class TransactionTypeExtensions
{
    /// <summary>
    /// These types add money to the balance and are shown with "+". Every other type is shown with
    /// "-".
    /// </summary>
    public static bool IsPositiveTransaction(this TransactionType type)
    {
        return type is 
            TransactionType.Refund 
            or TransactionType.Topup 
            or TransactionType.CashBack
            or TransactionType.PaymentCancel 
            or TransactionType.Apreg;
    }

    public static string GetAmountString(this TransactionType type, decimal amount)
    {
        // Whole amounts drop their decimals, e.g. 150.00 gives "150 ₽". Fractional amounts use the
        // current culture's currency format with two decimals, e.g. 12.5.
        var result = amount % 1 == 0 || amount == 0
            ? $"{Math.Floor(amount)} ₽"
            : $"{amount:C2}";

        // Zero is returned without a sign whatever the type.
        if (amount == 0)
        {
            return result;
        }

        if (!IsPositiveTransaction(type))
        {
            return $"-{result}";
        }

        return $"+{result}";
    }
}
