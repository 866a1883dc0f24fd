using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Recommendations.API.DTO;

/// <summary>
/// Recommended products in the service's order, and how long the answer may be cached (from the
/// Cache-Control max-age of the response; absent when the server sent none).
/// </summary>
public class RecommendationResponse
{
    public RecommendationResponse(Item[] recommendations, TimeSpan? cacheTime)
    {
        Recommendations = recommendations;
        CacheTime = cacheTime;
    }

    public Item[] Recommendations { get; }

    public TimeSpan? CacheTime { get; }

    public bool HasCacheControl => CacheTime.HasValue;

    public class Item
    {
        [JsonProperty("itemId")]
        public string GimaId { get; set; }
    }
}
