using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback.DTO;

/// <summary>
/// City of the feedback service config, also sent with a feedback message.
/// </summary>
public sealed class FeedbackCity
{
    public FeedbackCity(int id, string name, string guid)
    {
        Id = id;
        Name = name;
        Guid = guid;
    }

    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("guid")]
    public string Guid { get; set; }
}
