using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.Models
{
    /// <summary>
    /// The newest published app version and whether the update popup opens on its own once.
    /// </summary>
    public class AppVersion
    {
        [JsonProperty("new")]
        public string New { get; set; }

        [JsonProperty("is_popup_auto_first_shown")]
        public bool IsPopupAutoFirstShown { get; set; }
    }
}
