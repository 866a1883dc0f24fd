/*
 * Extension methods that turn the transaction DTOs into app models, so services hand no JSON types
 * onward.
 */
using System.Linq;
using Lanmerio.Common.Cashback.Transactions.Dto;
using Lanmerio.Common.Cashback.Transactions.Models;

namespace Lanmerio.Common.Cashback.Transactions.Infrastructure;

public static class TransactionsMapper
{
    /// <summary>
    /// Copies only the transaction list. Summaries are dropped. Select throws on a null list, so
    /// callers must check it first, as TransactionsService does.
    /// </summary>
    public static TransactionsResponseModel ToModel(this TransactionsResponseDto transactionsResponse)
    {
        return new TransactionsResponseModel
        {
            Transactions = transactionsResponse.Transactions
                .Select(c => new TransactionModel
                {
                    TransactionDate = c.TransactionDate,
                    PaymentAmount = c.PaymentAmount,
                    TransactionId = c.TransactionId,
                    TransactionType = c.TransactionType,
                })
                .ToList()
        };
    }

    /// <summary>
    /// ShopNo, CashRegNo and CashRegTxnSeq become empty when the JSON held null. The other string
    /// fields are copied as they are and can still be null.
    /// </summary>
    public static TransactionDetailsModel ToModel(this TransactionDetailsDto details)
    {
        return new TransactionDetailsModel
        {
            TransactionDate = details.TransactionDate,
            CashRegNo = details.CashRegNo ?? string.Empty,
            CashRegTxnSeq = details.CashRegTxnSeq ?? string.Empty,
            TransactionId = details.TransactionId,
            PaymentAmount = details.PaymentAmount,
            TransactionType = details.TransactionType,
            RefNumber = details.RefNumber,
            Muid = details.Muid,
            Rrn = details.Rrn,
            ShopNo = details.ShopNo ?? string.Empty,
            TerminalId = details.TerminalId,
        };
    }
}
