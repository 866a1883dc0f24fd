/*
 * App-side transaction models that mirror the DTOs without JSON attributes. TransactionsMapper
 * fills them and TransactionsService returns them.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Cashback.Transactions.Enums;

namespace Lanmerio.Common.Cashback.Transactions.Models;

public class TransactionDetailsModel
{
    public long TransactionId { get; set; }
    public DateTime TransactionDate { get; set; }
    public TransactionType TransactionType { get; set; }
    public decimal PaymentAmount { get; set; }
    public string Muid { get; set; } = string.Empty;
    public string RefNumber { get; set; } = string.Empty;
    public string ShopNo { get; set; } = string.Empty;
    public string TerminalId { get; set; } = string.Empty;
    public string CashRegNo { get; set; } = string.Empty;
    public string CashRegTxnSeq { get; set; } = string.Empty;
    public string Rrn { get; set; } = string.Empty;
}

public class TransactionModel
{
    public long TransactionId { get; set; }
    public DateTime TransactionDate { get; set; }
    public TransactionType TransactionType { get; set; }
    public decimal PaymentAmount { get; set; }
}

/// <summary>
/// Transactions has no initializer. The mapper and TransactionsService both assign it when they
/// build a response.
/// </summary>
public class TransactionsResponseModel
{
    /// <summary>
    /// Empty rather than null when the server returned nothing.
    /// </summary>
    public List<TransactionModel> Transactions { get; set; }
}
