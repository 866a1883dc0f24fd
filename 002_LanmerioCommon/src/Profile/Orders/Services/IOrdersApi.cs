/*
 * Refit client for the user's orders in the personal account: paged list, single order, repeat,
 * update and cancel. Every call sends the user token in X-Token-CMD, plus the fixed Authorization
 * header from the interface and a JSON Content-Type. An {orderId} in a route is filled from the
 * parameter of the same name.
 */
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Profile.Orders.Dto;
using Refit;
using System.Threading;
using System.Threading.Tasks;


namespace Lanmerio.Common.Profile.Orders.Services;

[Headers("Authorization: Basic <BASIC_AUTH_CREDENTIALS>")]
public interface IOrdersApi
{
    /// <summary>
    /// page and perPage become query values: GetOrdersAsync(t, 2, 20) requests
    /// /lk/orders?page=2&amp;perPage=20.
    /// </summary>
    [Get("/lk/orders")]
    [Headers("Content-Type: application/json")]
    Task<OrdersDto> GetOrdersAsync([Header("X-Token-CMD")]          string            token,
                                   [Query("page")]                  int               page,
                                   [Query("perPage")]               int               perPage,
                                   CancellationToken                cancellationToken = default);

    /// <summary>
    /// orderId is a string here, while the other calls take an int.
    /// </summary>
    [Get("/lk/orders/{orderId}")]
    [Headers("Content-Type: application/json")]
    Task<OrderApiDto> GetOrderAsync([Header("X-Token-CMD")]          string            token,
                                    string                           orderId,
                                    CancellationToken                cancellationToken = default);

    /// <summary>
    /// The body parameter is named merchantId but holds a RepeatCartRequest; the response is left
    /// untyped as object.
    /// </summary>
    [Post("/lk/orders/{orderId}/repeat")]
    [Headers("Content-Type: application/json")]
    Task<object> RepeatOrderAsync([Header("X-Token-CMD")]            string            token,
                                  int                                orderId,
                                  [Body]                             RepeatCartRequest merchantId,
                                  CancellationToken                  cancellationToken = default);

    /// <summary>
    /// PUT replaces the order's data with the UpdateCartRequest body; the response is untyped.
    /// </summary>
    [Put("/lk/orders/{orderId}")]
    [Headers("Content-Type: application/json")]
    Task<object> UpdateOrderAsync([Header("X-Token-CMD")]            string            token,
                                  int                                orderId,
                                  [Body]                             UpdateCartRequest request,
                                  CancellationToken                  cancellationToken = default);
    
    /// <summary>
    /// The body holds the chosen cancellation reason; the reply is a typed
    /// OrderCancellationResponseDto.
    /// </summary>
    [Post("/lk/orders/{orderId}/cancel")]
    [Headers("Content-Type: application/json")]
    Task<OrderCancellationResponseDto> CancelOrderAsync([Header("X-Token-CMD")] string token,
                                                        int orderId, 
                                                        [Body] OrderCancellationRequestDto request, 
                                                        CancellationToken cancellationToken = default);
}
