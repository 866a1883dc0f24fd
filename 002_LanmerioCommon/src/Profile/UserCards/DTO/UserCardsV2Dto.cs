/*
 * Request and response bodies for creating and deleting card tokens. Both responses extend
 * TokenListResponseDto. Each therefore carries the required code and message plus an optional
 * tokens list alongside its own fields.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.UserCards.DTO;

public class CreateTokenRequestDto
{
    /// <summary>
    /// Номер, присвоенный отправителем
    /// </summary>
    [JsonProperty("refNumber")] 
    public string RefNumber { get; set; } = null!;
    
    /// <summary>
    /// Sent as a plain string; no date format is checked or applied here.
    /// </summary>
    [JsonProperty("signed_date_time")] 
    public string SignedDateTime { get; set; } = null!;
    
    [JsonProperty("thansactionType")] 
    public string TransactionType { get; set; } = null!;
    
    [JsonProperty("callbackUrl")] 
    public string? CallbackUrl { get; set; }
}

public class CreateTokenResponseDto : TokenListResponseDto
{
    [JsonProperty("refNumber")] 
    public string? RefNumber { get; set; }
    
    [JsonProperty("extTxnId")] 
    public string? ExtTxnId { get; set; }
    
    /// <summary>
    /// Optional and nullable, so an absent tokenUrl leaves this null.
    /// </summary>
    [JsonProperty("tokenUrl")] 
    public string? TokenUrl { get; set; }
}


public class DeleteTokenRequestDto
{
    /// <summary>
    /// Номер, присвоенный отправителем
    /// </summary>
    [JsonProperty("refNumber")] 
    public string RefNumber { get; set; } = null!;
    
    /// <summary>
    /// Идентификатор удаляемого токена
    /// </summary>
    [JsonProperty("tokenId")] 
    public string? TokenId { get; set; }
}

public class DeleteTokenResponseDto : TokenListResponseDto
{
    /// <summary>
    /// Номер, присвоенный отправителем
    /// </summary>
    [JsonProperty("refNumber")] 
    public string? RefNumber { get; set; }
}

/// <summary>
/// Ответ сервера содержащий список карт
/// </summary>
public class TokenListResponseDto : BaseProcessingResponseDto
{
    /// <summary>
    /// Required.Default lets tokens be absent, in which case Cards is null rather than an empty
    /// list.
    /// </summary>
    [JsonProperty("tokens", Required = Required.Default)] 
    public List<CardDto>? Cards { get; set; }
}
