/*
 * Gift-card domain error read from the JSON fields errorCode and errorText. Absent fields keep -1
 * and an empty text, and StatusCode is never serialised.
 */
using System.Net;
using Lanmerio.Common.Base.Errors.Domain;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.GiftCards.Errors;

/// <inheritdoc cref="DomainError" />
public class GiftCardError : DomainError
{
    [JsonProperty("errorCode")]
    public int ErrorCode { get; set; } = -1;

    [JsonProperty("errorText")] 
    public string ErrorText { get; set; } = "";

    [JsonIgnore]
    public HttpStatusCode StatusCode { get; set; }
}
