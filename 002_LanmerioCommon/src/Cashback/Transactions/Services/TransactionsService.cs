/*
 * Loads cashback transactions and their details through IRequestExecutor, which hands each call a
 * cancellation token and an auth token model at level L80. Both calls send the profile's
 * MagentoAccountId as text, or an empty string when no profile is loaded. DTOs are mapped to
 * models, and failures are converted to DomainError, so callers only see domain types.
 */
using System;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Transactions.Models;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback.Transactions.Services;

using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Cashback.Transactions.Infrastructure;
using Lanmerio.Common.Cashback.Transactions.Dto;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Service;

public class TransactionsService : ITransactionsService
{
    private readonly ITransactionsApi _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly IUserContext _userContext;

    public TransactionsService(ITransactionsApi api, IUserContext userContext, IRequestExecutor requestExecutor)
    {
        _api = api;
        _userContext = userContext;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<TransactionDetailsModel, DomainError>> GetTransactionDetailsAsync(long transactionId)
    {
        // Ensure turns a successful but null response into a failure carrying UnknownServiceError,
        // so ToModel never receives null.
        var dtoResult = (await _requestExecutor.ExecuteWithToken(async (cancellationToken, tokenModel) => 
            await _api.GetTransactionDetailsAsync(transactionId, tokenModel.Token,
            _userContext.Profile?.MagentoAccountId.ToString() ?? string.Empty, cancellationToken).ConfigureAwait(false)
            , TokenLevel.L80).ConfigureAwait(false)).Ensure(x => x is not null, new UnknownServiceError());

        var modelResult = dtoResult.Map(dto => dto.ToModel())
                                       .MapError(err => err.ToBaseDomainError());

        return modelResult;
    }

    public async Task<Result<TransactionsResponseModel, DomainError>> GetTransactionsAsync(DateTime? from, DateTime? to, int? type)
    {
        var dtoResult = await _requestExecutor.ExecuteWithToken(async (cancellationToken, tokenModel) =>
        {
            // The type filter is sent as serialized JSON only when a type is given. Otherwise null
            // is passed and every type is requested.
            var filter = type is not null
            ? Newtonsoft.Json.JsonConvert.SerializeObject
            (
                new TransactionFilterDto
                {
                    Filters = [type.Value]
                })
            : null;

            return await _api.GetTransactionsAsync(
                tokenModel.Token,
                _userContext.Profile?.MagentoAccountId.ToString() ?? string.Empty,
                from?.ToProcessingFormat(),
                to?.ToProcessingFormat(),
                filter,
                cancellationToken);
        }, TokenLevel.L80).ConfigureAwait(false);

        // A null response or an empty or null list yields a model with an empty list rather than a
        // failure, so callers can show "no transactions" without error handling.
        var modelResult = dtoResult.Map(dto =>
                                            dto is not null && !dto.Transactions.IsNullOrEmpty()
                                            ? dto.ToModel()
                                            : new TransactionsResponseModel { Transactions = [] })
                                       .MapError(err => err.ToBaseDomainError());

        return modelResult;
    }
}
