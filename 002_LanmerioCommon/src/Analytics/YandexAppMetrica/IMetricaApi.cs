using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;

/// <summary>
/// Metrics post API: imports a CSV of events; the answer is read as plain text.
/// </summary>
public interface IMetricaApi
{
    [Post("/logs/v1/import/events.csv")]
    Task<string> TrackEvent([AliasAs("post_api_key")] string postApiKey,
        [Body] string csvContent,
        CancellationToken cancellationToken = default);
}
