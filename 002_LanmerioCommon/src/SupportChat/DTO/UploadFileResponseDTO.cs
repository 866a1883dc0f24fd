using Lanmerio.Common.SupportChat.Models;
using Newtonsoft.Json;

namespace Lanmerio.Common.SupportChat.DTO;

/// <summary>
/// Answer of the file service: the stored file's URL and content type, or an error text.
/// </summary>
public class UploadFileResponseDTO
{
    [JsonProperty("url")]
    public string Url { get; set; }

    [JsonProperty("content_type")]
    public string ContentType { get; set; }

    [JsonProperty("error")]
    public string Error { get; set; }

    public bool IsValid() => string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(Url);

    /// <summary>
    /// Images are shown in the bubble; every other content type is sent as a file.
    /// </summary>
    public UploadFileResult Map() =>
        new(Url, ContentType != null && ContentType.StartsWith("image/") ? MessageType.Image : MessageType.File);
}
