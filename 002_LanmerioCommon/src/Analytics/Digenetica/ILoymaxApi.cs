/*
 * Refit client for three JSON POST calls: Token turns a request DTO into a token response, while
 * Contacts and CommunicationEvents send an untyped body with an Authorization header supplied by
 * the caller.
 */
using Lanmerio.Common.Analytics.Loymax.DTO.Request;
using Lanmerio.Common.Analytics.Loymax.DTO.Response;
using Refit;
using System.Threading.Tasks;

namespace Lanmerio.Common.Analytics.Digenetica
{
    public interface ILoymaxApi
    {
        [Post("/token")]
        [Headers("Content-Type: application/json")]
        Task<LoymaxTokenResponseDto> Token([Body] LoymaxTokenRequestDto loymaxTokenRequestDto);

        /// <summary>
        /// The body is typed as object, so any serializable shape is accepted without a
        /// compile-time check.
        /// </summary>
        [Post("/bulk/contacts")]
        [Headers("Content-Type: application/json")]
        Task<dynamic> Contacts(
            [Body] object requestBody, [Header("Authorization")] string token);

        [Post("/communication/push/events")]
        [Headers("Content-Type: application/json")]
        Task<dynamic> CommunicationEvents([Body] object requestBody, [Header("Authorization")] string token);
    }
}
