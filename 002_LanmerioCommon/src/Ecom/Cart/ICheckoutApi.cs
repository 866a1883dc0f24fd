/*
 * Refit client for checkout. Data and Commit post, Segment and Points read, and OrderData reads
 * order details from /checkout/thanks. Each call sends the shared Basic Authorization header and
 * the nullable cmdToken in X-Token-CMD.
 */
using Lanmerio.Common.Ecom.DTO;
using Refit;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Ecom.Cart
{
    [Headers($"Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
    public interface ICheckoutApi
    {
        /// <summary>
        /// The body is a string that Refit sends as it is, so the caller must serialize the JSON
        /// beforehand.
        /// </summary>
        [Post("/checkout/data")]
        [Headers("Content-Type: application/json")]
        Task<CheckoutDto> Data(
            [Header("X-Token-CMD")] string? cmdToken,
            [Body] string body,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Commit adds the X-Source: mobile_site header next to the content type.
        /// </summary>
        [Post("/checkout/commit")]
        [Headers("X-Source: mobile_site", "Content-Type: application/json")]
        Task<CheckoutCommitResultDto> Commit(
            [Header("X-Token-CMD")] string? cmdToken,
            [Body] CheckoutCommitDto data,
            CancellationToken cancellationToken = default);

        [Get("/checkout/segment")]
        [Headers("Content-Type: application/json")]
        Task<CheckoutSegmentResponseDto> Segment(
            [Header("X-Token-CMD")] string? cmdToken,
            CancellationToken cancellationToken = default);

        [Get("/checkout/points")]
        [Headers("Content-Type: application/json")]
        Task<CheckoutPointsResponseDto> Points(
            [Header("X-Token-CMD")] string? cmdToken,
            CancellationToken cancellationToken = default);

        [Get("/checkout/thanks")]
        Task<OrderDetailsDto> OrderData(
            [Header("X-Token-CMD")] string? cmdToken,
            [Query] string orderId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This array overload shares the route with the single-id overload. Passing a string or a
        /// string[] picks the overload, and with it whether one DTO or an array comes back.
        /// </summary>
        [Get("/checkout/thanks")]
        Task<OrderDetailsDto[]> OrderData(
            [Header("X-Token-CMD")] string? cmdToken,
            [Query] string[] orderId,
            CancellationToken cancellationToken = default);
    }
}
