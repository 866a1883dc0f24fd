using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback.DTO;

/// <summary>
/// Feedback category of the feedback service config.
/// </summary>
public sealed class FeedbackCategory
{
    public FeedbackCategory(int id, string name)
    {
        Id = id;
        Name = name;
    }

    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}
