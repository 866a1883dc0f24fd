using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.PushNotifications.DTO;

/// <summary>
/// Body of the Notification Hubs installation PUT: the device's installation id, its platform,
/// the push channel (the platform push token) and the tags it is addressed by.
/// </summary>
public class AzureRegistrationDto
{
    [JsonProperty("installationId")]
    public string InstallationId { get; set; }

    [JsonProperty("platform")]
    public string Platform { get; set; }

    [JsonProperty("pushChannel")]
    public string PushChannel { get; set; }

    [JsonProperty("tags")]
    public List<string> Tags { get; set; }
}
