/*
 * JSON shapes for the cashback balance exchange: a request body that carries the session token and
 * customer id, and the balance response, whose amount arrives as a string.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Cashback.DTO;

/// <summary>
/// Immutable request body. The primary constructor arguments become get-only properties that are
/// serialized as "session_token_id" and "customerId".
/// </summary>
public class BodyDto(string accessToken, int magentoClientAccountId)
{
    [JsonProperty("session_token_id")]
    public string SessionTokenId { get; } = accessToken;

    [JsonProperty("customerId")]
    public int CustomerId { get; } = magentoClientAccountId;
}

public sealed class CashbackBalanceDto
{
    [JsonProperty("txnRspCode")]
    public string TxnRspCode { get; set; }

    [JsonProperty("avlBalCurrency")]
    public string AvlBalCurrency { get; set; }

    /// <summary>
    /// The amount is kept as text. CashbackCacheService parses it with the invariant culture.
    /// </summary>
    [JsonProperty("avlBalAmount")]
    public string AvlBalAmount { get; set; }

    [JsonProperty("panDisplay")]
    public string PanDisplay { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }
}
