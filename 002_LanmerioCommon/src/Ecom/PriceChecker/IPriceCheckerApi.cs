/*
 * Refit client that posts an EAN lookup request to /catalog/all-products-by-ean, with the shared
 * Basic Authorization header on every call.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Lanmerio.Common.Ecom.PriceChecker;

[Headers("Authorization: Basic "+PreProd.BASIC_AUTH_TOKEN)]
public interface IPriceCheckerApi
{
    [Post("/catalog/all-products-by-ean")]
    Task<List<PriceCheckerResponseDto>> ProductByEan(
        [Body] PriceCheckerRequestDto requestDto,
        CancellationToken token = default);
}
