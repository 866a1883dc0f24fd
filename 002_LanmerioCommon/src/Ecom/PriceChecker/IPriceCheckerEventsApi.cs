/*
 * Refit client that posts price checker events to /events, sending the token in an access_token
 * header and setting no Basic Authorization header. The two overloads share the route, and C#
 * picks one by the compile-time type of the body DTO.
 */
using Lanmerio.Common.Ecom.PriceChecker.Dto;
using Refit;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Ecom.PriceChecker
{
    public interface IPriceCheckerEventsApi
    {
        [Post("/events")]
        Task<List<PriceCheckerResponseDto>> Events(
            [Header("access_token")] string token,
            [Body]PriceCheckerMiddleWareEventDto requestDto,
            CancellationToken cancellationToken = default);
        
        [Post("/events")]
        Task<List<PriceCheckerResponseDto>> Events(
            [Header("access_token")] string token,
            [Body]PriceCheckerMiddleWareEventDtoAfterOpenPricechecker requestDto,
            CancellationToken cancellationToken = default);
    }
}
