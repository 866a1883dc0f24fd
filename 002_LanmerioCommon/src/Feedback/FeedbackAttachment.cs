using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback;

/// <summary>
/// A file already uploaded through the attachment endpoint, referred to by its id.
/// </summary>
public sealed class FeedbackAttachment
{
    public FeedbackAttachment(int id)
    {
        Id = id;
    }

    [JsonProperty("id")]
    public int Id { get; set; }
}
