/*
 * JSON shapes for the transaction list endpoint: list items, per-type summaries and the filter
 * that TransactionsService serializes into a query value.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Cashback.Transactions.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.Cashback.Transactions.Dto;

public class TransactionDto
{
    [JsonProperty("transaction_id")]
    public long TransactionId { get; set; }

    [JsonProperty("transaction_time")]
    public DateTime TransactionDate { get; set; }

    [JsonProperty("transaction_type")]
    public TransactionType TransactionType { get; set; }

    [JsonProperty("payment_amount")]
    public decimal PaymentAmount { get; set; }
}

/// <summary>
/// Serialized on its own by TransactionsService, e.g. type 3 becomes {"transaction_type":[3]}.
/// </summary>
public class TransactionFilterDto
{
   [JsonProperty("transaction_type")]
   public List<int> Filters { get; set; } = [];
}

public class TransactionsResponseDto
{
    /// <summary>
    /// Null when the key is missing, so the service checks it before mapping.
    /// </summary>
    [JsonProperty("transactions")]
    public List<TransactionDto> Transactions { get; set; }

    /// <summary>
    /// Deserialized but not carried into TransactionsResponseModel by the mapper.
    /// </summary>
    [JsonProperty("type_summary")]
    public List<TransactionSummaryDto> Summary { get; set; }
}

public class TransactionSummaryDto
{
    [JsonProperty("transaction_type")]
    public TransactionType TransactionType { get; set; }

    [JsonProperty("payment_amount")]
    public decimal PaymentAmount { get; set; }
}
