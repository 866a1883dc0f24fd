/*
 * Fetches the possible order-cancellation reasons. The API call goes through IRequestExecutor,
 * which supplies the cancellation token. A successful DTO is returned unchanged, and any error is
 * converted with ToBaseDomainError so callers receive a Result typed with DomainError.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Profile.Orders.Dto;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.Orders.Services;

public sealed class OrderCancellationReasonsService : IOrderCancellationReasonsService
{
    private readonly IOrderCancellationReasonsApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public OrderCancellationReasonsService(
        IOrderCancellationReasonsApi api,
        IRequestExecutor requestExecutor
        )
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<PossibleOrderCancellationReasonsDto, DomainError>> GetOrderCancellationReasonsAsync()
        => (await _requestExecutor
            .Execute(ct => _api.GetOrderCancellationReasonsAsync(ct))
            .ConfigureAwait(false))
            .Map(dto => dto, err => err.ToBaseDomainError());
}
