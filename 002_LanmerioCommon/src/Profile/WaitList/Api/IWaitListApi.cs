/*
 * Refit client for the customer's wait list: add, delete, list products, and notification
 * settings. Each call sends X-Token-CMD and a body along with the fixed Authorization header.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Lanmerio.Common.Profile.WaitList.Api;

/// <summary>
/// This Authorization header is added to every method in the interface.
/// </summary>
[Headers("Authorization: Basic <BASIC_AUTH_CREDENTIALS>")]
public interface IWaitListApi
{
    [Post("/customers/waitlist:add")]
    Task<WaitListDtos.AddDto> AddProduct([Header("X-Token-CMD")] string              cmdToken,
                                         [Body]                  WaitListDtos.AddRequestDto body,
                                         CancellationToken                           cancellationToken = default);

    /// <summary>
    /// Sends a body with a DELETE request, typed as DeleteRequestDto.
    /// </summary>
    [Delete("/customers/waitlist:delete")]
    Task<WaitListDtos.DeleteDto> DeleteProduct([Header("X-Token-CMD")] string                 cmdToken,
                                               [Body]                  WaitListDtos.DeleteRequestDto body,
                                               CancellationToken                              cancellationToken = default);

    /// <summary>
    /// Lists wait-list products using POST, so a request body can be sent.
    /// </summary>
    [Post("/customers/waitlist")]
    Task<WaitListDtos.WaitListProductsDto> WaitListProducts([Header("X-Token-CMD")] string                 cmdToken,
                                                            [Body]                  WaitListDtos.WaitListRequestDto body,
                                                            CancellationToken                              cancellationToken = default);
    /// <summary>
    /// Sends a NotificationRequestDto and returns a NotificationResponseDto.
    /// </summary>
    [Post("/customers/waitlist-notification")]
    Task<WaitListDtos.NotificationResponseDto> GetNotification([Header("X-Token-CMD")] string cmdToken,
                                                               [Body]                  WaitListDtos.NotificationRequestDto body,
                                                               CancellationToken cancellationToken = default);
}
