/*
 * Newtonsoft.Json shapes for stream API responses, grouped as nested classes. Every property is
 * nullable, so consumers must handle missing fields.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Streams;

public class StreamsDtos
{
    /// <summary>
    /// Top-level response envelope holding a numeric status and the body with the two stream lists.
    /// </summary>
    public class StreamBlockDto
    {
        [JsonProperty("status")] public int? Status { get; set; }
        [JsonProperty("body")] public StreamsDto? Body { get; set; }
    }
    
    public class StreamsDto
    {
        /// <summary>
        /// StreamListViewModel shows these streams as unavailable under the second header, after
        /// the available ones.
        /// </summary>
        [JsonProperty("plannedStreams")] public List<StreamDto>? PlannedStreams { get; set; }
        [JsonProperty("availableStreams")] public List<StreamDto>? AvailableStreams { get; set; }
    }

    public class StreamDto
    {
        [JsonProperty("id")] public string? Id { get; set; }
        [JsonProperty("application")] public string? Application { get; set; }
        [JsonProperty("name")] public string? Name { get; set; }
        [JsonProperty("description")] public string? Description { get; set; }
        /// <summary>
        /// Only the Src of the first entry is used as the list tile image.
        /// </summary>
        [JsonProperty("previewImages")] public List<StreamImageDto>? PreviewImages { get; set; }
    }

    public class StreamImageDto
    {
        [JsonProperty("src")] public string? Src { get; set; }
    }

    public class ProductDto
    {
        [JsonProperty("id")] public string? Id { get; set; }
        [JsonProperty("name")] public string? Name { get; set; }
        [JsonProperty("url")] public string? Url { get; set; }
    }
    
    public class ProductJSDto
    {
        [JsonProperty("name")] public string? Name { get; set; }
        [JsonProperty("feedProductId")] public string? FeedProductId { get; set; }
        [JsonProperty("feedProductGroupId")] public string? FeedProductGroupId { get; set; }
        [JsonProperty("vendorCode")] public string? VendorCode { get; set; }
    }
}
