/*
 * Wraps the price checker HTTP APIs in IRequestExecutor calls and turns their service errors into
 * domain errors. ProductsByEan runs through Execute and keeps an HTTP status code alongside the
 * error. Both Events overloads run through ExecuteWithToken at TokenLevel.L80 and return only the
 * domain error. Successful payloads pass through unchanged as lists of PriceCheckerResponseDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.PriceChecker.Dto;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.PriceChecker;

public class PriceCheckerService
{
    private readonly IRequestExecutor _requestExecutor;
    private readonly IPriceCheckerApi _priceCheckerApi;
    private readonly IPriceCheckerEventsApi _priceCheckerEventsApi;

    public PriceCheckerService(IPriceCheckerApi priceCheckerApi, IRequestExecutor requestExecutor, IPriceCheckerEventsApi priceCheckerEventsApi)
    {
        _priceCheckerApi = priceCheckerApi;
        _requestExecutor = requestExecutor;
        _priceCheckerEventsApi = priceCheckerEventsApi;
    }

    public async Task<Result<List<PriceCheckerResponseDto>, (int statusCode, DomainError domainError)>>
        ProductsByEan(PriceCheckerRequestDto requestDto)
    {
        // ConfigureAwait(false) lets the continuation, including the error mapping, run off the
        // caller's synchronization context.
        return (await _requestExecutor.Execute(
                    t => _priceCheckerApi.ProductByEan(requestDto, t)).ConfigureAwait(false))
                .Map(x => x,
                    serviceError =>
                    {
                        // Only UnsuccessfulStatusCodeError carries a real status; for example, a
                        // 404 response yields 404 paired with its domain error.
                        if (serviceError is Base.Errors.Service.UnsuccessfulStatusCodeError err) 
                            return ((int)err.StatusCode, serviceError.ToBaseDomainError());
                        // Every other kind of service error is reported with status 403 alongside
                        // its domain error.
                        return (403, serviceError.ToBaseDomainError());
                    });
    }

    /// <summary>
    /// The executor supplies the token, which is passed to the events API together with the
    /// cancellation token.
    /// </summary>
    public async Task<Result<List<PriceCheckerResponseDto>, DomainError>> Events(PriceCheckerMiddleWareEventDto requestDto)
    {
        return (await _requestExecutor.ExecuteWithToken(
                    (cancellationToken, token) =>
                        _priceCheckerEventsApi.Events(token, requestDto, cancellationToken),
                    TokenLevel.L80).ConfigureAwait(false))
               .Map(x => x, x => x.ToBaseDomainError());
    }
    
    /// <summary>
    /// Overload for the event that PriceCheckerViewModel sends after the screen opens; only the DTO
    /// type differs.
    /// </summary>
    public async Task<Result<List<PriceCheckerResponseDto>, DomainError>> Events(PriceCheckerMiddleWareEventDtoAfterOpenPricechecker requestDto)
    {
        return (await _requestExecutor.ExecuteWithToken(
                    (cancellationToken, token) =>
                        _priceCheckerEventsApi.Events(token, requestDto, cancellationToken),
                    TokenLevel.L80).ConfigureAwait(false))
               .Map(x => x, x => x.ToBaseDomainError());
    }
}
