/*
 * Refit client for a gift card balance. It sends the access token, card code and pin as request
 * headers, not in the URL, and the cancellation token may cancel the request.
 */
namespace Lanmerio.Common.Profile.GiftCards.Infrastructure;

using System.Threading;
using System.Threading.Tasks;
using Refit;

public interface IGiftCardsApi
{
    [Get("/loyalty-gift-card-service/balance")]
    Task<GiftCardDataDTO> GiftCardData([Header("access_token")] string accessToken
                                     , [Header("code")]         string number
                                     , [Header("pin")]          string pin
                                     , CancellationToken        cancellationToken = default);
}
