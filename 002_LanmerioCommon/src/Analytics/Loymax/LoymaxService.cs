/*
 * Wraps loyalty API calls: each one runs through the request executor, and the outcome is turned
 * into a Result carrying a DomainError. Token builds the nested request DTO from plain
 * credentials. Contacts and CommunicationEvents forward any body with the access token and reduce
 * success to Unit.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics.Digenetica;
using Lanmerio.Common.Analytics.Loymax.DTO.Response;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Analytics.Loymax.DTO.Request;

namespace Lanmerio.Common.Analytics.Loymax;

public class LoymaxService
{
    private readonly ILoymaxApi _loymaxApi;
    private readonly IRequestExecutor _requestExecutor;

    public LoymaxService(
        ILoymaxApi loymaxApi,
        IRequestExecutor requestExecutor)
    {
        _loymaxApi = loymaxApi;
        _requestExecutor = requestExecutor;
    }

    /// <summary>
    /// The DTO.Request qualifiers are needed because the Response namespace, also imported here,
    /// has its own Data and Attributes types. A successful response passes through unchanged, and
    /// errors go through ToBaseDomainError.
    /// </summary>
    public async Task<Result<LoymaxTokenResponseDto, DomainError>> Token(string username, string password)
    {
        // ConfigureAwait(false) lets the mapping continue without returning to the captured
        // context.
        return (await _requestExecutor
                .Execute(t => _loymaxApi.Token(new LoymaxTokenRequestDto()
                {
                    Data = new DTO.Request.Data()
                    {
                        Attributes = new DTO.Request.Attributes()
                        {
                            Username = username,
                            Password = password
                        }
                    }
                })).ConfigureAwait(false))
            .Map(
                dto => dto,
                err => err.ToBaseDomainError()
            );
    }

    /// <summary>
    /// The response body is discarded; callers learn only success or the converted error.
    /// </summary>
    public async Task<Result<Unit, DomainError>> Contacts(object requestObject, string token)
    {
        return (await _requestExecutor
                .Execute(t => _loymaxApi.Contacts(requestObject, token)).ConfigureAwait(false))
            .Map(
                dto => Unit.Default,
                err => err.ToBaseDomainError()
            );
    }
    
    /// <summary>
    /// Behaves like Contacts but targets the communication events endpoint, which receives
    /// push-open events.
    /// </summary>
    public async Task<Result<Unit, DomainError>> CommunicationEvents(object requestObject, string token)
    {
        return (await _requestExecutor
                .Execute(t => _loymaxApi.CommunicationEvents(requestObject, token)).ConfigureAwait(false))
            .Map(
                dto => Unit.Default,
                err => err.ToBaseDomainError()
            );
    }
}
