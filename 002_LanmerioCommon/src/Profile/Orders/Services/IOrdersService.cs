/*
 * Order operations for view models, each returning a Result with DomainError on failure. It maps
 * the raw order calls into OrderListModel and OrderModel, and GetOrderAsync accepts either an int
 * or a string id.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Models;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Ecom.DTO;

namespace Lanmerio.Common.Profile.Orders.Services;

public interface IOrdersService
{
    Task<Result<LinkedList<OrderListModel>, DomainError>> GetOrdersAsync(int page, int perPage);
    Task<Result<OrderModel, DomainError>>                 GetOrderAsync(int orderId);
    Task<Result<OrderModel, DomainError>>                 GetOrderAsync(string orderId);
    Task<Result<OrderListModel, DomainError>>             GetLastOrderAsync();
    Task<Result<Unit, DomainError>>                       RepeatOrderAsync(int orderId);
    /// <summary>
    /// arrived is passed as an int.
    /// </summary>
    Task<Result<Unit, DomainError>>                       UpdateOrderAsync(int orderId, int arrived);
    /// <summary>
    /// commentary defaults to null, so the comment may be left out.
    /// </summary>
    Task<Result<OrderCancellationResponseDto, DomainError>> CancelOrderAsync(int orderId, int cancellationReasonId, string commentary = null);
}
