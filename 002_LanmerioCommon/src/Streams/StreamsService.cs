/*
 * Runs the stream API call through the request executor and returns a Result whose error side is a
 * domain error.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Streams;

public class StreamsService
{
    private readonly IStreamApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public StreamsService(IStreamApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<StreamsDtos.StreamBlockDto, Base.Errors.Domain.DomainError>> GetStreams(string applicationId)
    {
        // The executor supplies the second argument of the API call. Map keeps the value unchanged
        // and converts only the error through ToBaseDomainError, and ConfigureAwait(false) keeps
        // the continuation off the caller's context.
        return (await _requestExecutor
            .Execute(_ => _api.GetStreams(applicationId, _)).ConfigureAwait(false))
            .Map(x => x, x => x.ToBaseDomainError());
    }
}
