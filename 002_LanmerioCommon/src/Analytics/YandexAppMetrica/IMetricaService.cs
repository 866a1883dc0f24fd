using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;

/// <summary>
/// Uploads CSV events to the metrics API.
/// </summary>
public interface IMetricaService
{
    Task<Result<string, DomainError>> TrackEvent(string postApiKey, string csvContent);
}
