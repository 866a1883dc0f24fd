namespace Lanmerio.Common.Recommendations;

/// <summary>
/// Upper bound applied to the cache time the recommendation service asks for.
/// </summary>
internal static class RecommendationConfiguration
{
    /// <summary>
    ///     Максимальное время кеширования рекомендаций
    /// </summary>
    public static readonly TimeSpan MaxCacheTime = TimeSpan.FromMinutes(2);
}
