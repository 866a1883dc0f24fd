/*
 * Refit client that loads the possible order cancellation reasons with the interface's fixed
 * Authorization header.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Profile.Orders.Dto;
using Refit;

namespace Lanmerio.Common.Profile.Orders.Services;

[Headers("Authorization: Basic <BASIC_AUTH_CREDENTIALS>")]
public interface IOrderCancellationReasonsApi
{
    [Get("/cancellation-reasons")]
    [Headers("Content-Type: application/json")]
    Task<PossibleOrderCancellationReasonsDto> GetOrderCancellationReasonsAsync(CancellationToken cancellationToken = default);
}
