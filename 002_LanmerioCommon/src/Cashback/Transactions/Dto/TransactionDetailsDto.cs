/*
 * JSON shape of a single transaction's detail response, deserialized with Newtonsoft and turned
 * into TransactionDetailsModel by TransactionsMapper.
 */
using System;
using Lanmerio.Common.Cashback.Transactions.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.Cashback.Transactions.Dto;

public class TransactionDetailsDto
{
    [JsonProperty("transaction_id")]
    public long TransactionId { get; set; }

    [JsonProperty("transaction_time")]
    public DateTime TransactionDate { get; set; }

    /// <summary>
    /// Newtonsoft maps the JSON value onto the TransactionType enum.
    /// </summary>
    [JsonProperty("transaction_type")]
    public TransactionType TransactionType { get; set; }

    [JsonProperty("payment_amount")]
    public decimal PaymentAmount { get; set; }

    /// <summary>
    /// The empty-string initializers only cover missing keys. An explicit JSON null still
    /// overwrites them with null, which is why the mapper guards some of these fields.
    /// </summary>
    [JsonProperty("muid")]
    public string Muid { get; set; } = string.Empty;

    [JsonProperty("refnumber")]
    public string RefNumber { get; set; } = string.Empty;

    /// <summary>
    /// Required.Default lets the key be absent or null without a deserialization error.
    /// </summary>
    [JsonProperty("shopno", Required = Required.Default)]
    public string ShopNo { get; set; } = string.Empty;

    [JsonProperty("terminalid")]
    public string TerminalId { get; set; } = string.Empty;

    [JsonProperty("cashregno", Required = Required.Default)]
    public string CashRegNo { get; set; } = string.Empty;

    [JsonProperty("cashregtxnseq", Required = Required.Default)]
    public string CashRegTxnSeq { get; set; } = string.Empty;

    [JsonProperty("rrn")]
    public string Rrn { get; set; } = string.Empty;
}
