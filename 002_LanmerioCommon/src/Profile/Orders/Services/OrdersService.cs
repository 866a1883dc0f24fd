/*
 * Fetches, repeats, updates and cancels orders through IOrdersApi using the saved token. Every
 * method first awaits SavedToken80 and returns its error unchanged when that fails, so no request
 * is sent without a token. Requests run through IRequestExecutor, and the outcome is then mapped.
 * Response DTOs either go through OrdersMapper or are dropped to Unit, and executor errors become
 * DomainError via ToBaseDomainError. Repeat and update also read the active store from
 * IEcomContext when the request runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Profile.Orders.Models;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Enums;
using System.Reactive;

namespace Lanmerio.Common.Profile.Orders.Services;

public class OrdersService : IOrdersService
{
    private readonly IOrdersApi _api;
    private readonly IEcomContext _ecomContext;
    private readonly IRequestExecutor _requestExecutor;
    private readonly ITokenService _tokenService;

    public OrdersService(ITokenService tokenService, IOrdersApi api, IRequestExecutor requestExecutor,
        IEcomContext ecomContext)
    {
        _tokenService = tokenService;
        _api = api;
        _requestExecutor = requestExecutor;
        _ecomContext = ecomContext;
    }

    /// <summary>
    /// Delegates to the string overload, so both overloads take the same path.
    /// </summary>
    public Task<Result<OrderModel, DomainError>> GetOrderAsync(int orderId)
    {
        return GetOrderAsync(orderId.ToString());
    }

   
    public async Task<Result<OrderModel, DomainError>> GetOrderAsync(
        string orderId)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<OrderModel, DomainError>(tokenResult.Error);
        }

        // The executor supplies the lambda's argument, which is forwarded to the API call. The
        // first mapper turns the order DTO into OrderModel, and the second converts the executor's
        // error.
        return (await _requestExecutor.Execute((_) => _api.GetOrderAsync(tokenResult.Value!, orderId, _))
            .ConfigureAwait(false))
            .Map(
                (dto) => OrdersMapper.ToModel(dto),
                (err) => err.ToBaseDomainError()
            );
    }

    public async Task<Result<LinkedList<OrderListModel>, DomainError>> GetOrdersAsync(int page, int perPage)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<LinkedList<OrderListModel>, DomainError>(tokenResult.Error);
        }

        return (await _requestExecutor.Execute((t) => _api.GetOrdersAsync(tokenResult.Value!, page, perPage, t))
            .ConfigureAwait(false)).Map(
            (dto) => OrdersMapper.ToModel(dto),
            (err) => err.ToBaseDomainError()
        );
    }

    /// <summary>
    /// Looks only at the first page of 10 orders and returns the first one, in API order, whose
    /// status is InProcessBuild, ReadyToIssue, OnWay or Takeout.
    /// </summary>
    public async Task<Result<OrderListModel, DomainError>> GetLastOrderAsync()
    {
        int page = 1;
        int perPage = 10;
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<OrderListModel, DomainError>(tokenResult.Error);
        }

        var dtoResult = await _requestExecutor.Execute((t) => _api.GetOrdersAsync(tokenResult.Value!, page, perPage, t))
            .ConfigureAwait(false);
        // A failed request, a null list and an empty list all give UnknownError, so the request's
        // own error is not passed on.
        if (dtoResult.IsFailure || dtoResult.Value.Orders == null || !dtoResult.Value.Orders.Any())
        {
            return Result.Failure<OrderListModel, DomainError>(new UnknownError());
        }

        var last = dtoResult.Value.Orders.FirstOrDefault(c =>
            c.CustomerStatus is CustomerStatus.InProcessBuild or CustomerStatus.ReadyToIssue or CustomerStatus.OnWay
                or CustomerStatus.Takeout);
        // Reached when none of the ten orders is active, for example when all are Completed or
        // Canceled.
        if (last == null)
        {
            return Result.Failure<OrderListModel, DomainError>(new UnknownError());
        }

        // Uses ToLastOrderModel, not the list mapping used by GetOrdersAsync.
        var model = OrdersMapper.ToLastOrderModel(last);
        return Result.Success<OrderListModel, DomainError>(model);
    }


    public async Task<Result<Unit, DomainError>> RepeatOrderAsync(int orderId)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<Unit, DomainError>(tokenResult.Error);
        }

        // The active store id is sent as a string with the order id. The response body is
        // discarded, and success becomes Unit.
        return (await _requestExecutor.Execute((t) => _api.RepeatOrderAsync(tokenResult.Value!, orderId,
                    new RepeatCartRequest(_ecomContext.ActiveStore.Id.ToString()), t))
            .ConfigureAwait(false))
            .Map((dto) => Unit.Default, (err) => err.ToBaseDomainError());
    }

    public async Task<Result<Unit, DomainError>> UpdateOrderAsync(int orderId, int arrived)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<Unit, DomainError>(tokenResult.Error);
        }

        // arrived is sent with the active store id in UpdateCartRequest; as with repeat, only
        // success or error is returned.
        return (await _requestExecutor.Execute((t) => _api.UpdateOrderAsync(tokenResult.Value!, orderId,
                    new UpdateCartRequest(_ecomContext.ActiveStore.Id.ToString(), arrived), t))
            .ConfigureAwait(false))
            .Map((dto) => Unit.Default, (err) => err.ToBaseDomainError());
    }

    public async Task<Result<OrderCancellationResponseDto, DomainError>> CancelOrderAsync(int orderId,
        int cancellationReasonId, string commentary = null)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<OrderCancellationResponseDto, DomainError>(tokenResult.Error);
        }

        // A null commentary yields a request with a null comment. The response DTO is returned as
        // is, and errors are converted to DomainError.
        return (await _requestExecutor.Execute((t) => _api.CancelOrderAsync(tokenResult.Value!, orderId,
                    new OrderCancellationRequestDto(cancellationReasonId, commentary), t))
            .ConfigureAwait(false))
            .Map((dto) => dto, (err) => err.ToBaseDomainError());
    }
}
