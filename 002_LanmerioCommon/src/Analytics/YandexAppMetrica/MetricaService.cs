/*
 * Uploads CSV event content to the Metrica API under a post API key, running the Refit call
 * through the shared request executor with Polly's optimistic timeout strategy.
 */
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Polly.Timeout;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;

public class MetricaService : IMetricaService
{
    private readonly IMetricaApi _api;
    private readonly IRequestExecutor _requestExecutor;
    
    public MetricaService(IMetricaApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<string, DomainError>> TrackEvent(string postApiKey, string csvContent)
    {
        // A null body from a successful call becomes an ApiContractError. Map leaves success
        // values unchanged but passes every error, that one included, through ToBaseDomainError,
        // so callers only ever see a DomainError.
        return (await _requestExecutor.Execute(_ => _api.TrackEvent(
                postApiKey, csvContent), 
            default,
            TimeoutStrategy.Optimistic
        )
                .ConfigureAwait(false))
            .Ensure(p => p != null, new ApiContractError())
            .Map(dto => dto,
                err => err.ToBaseDomainError()
            );
    }
}
