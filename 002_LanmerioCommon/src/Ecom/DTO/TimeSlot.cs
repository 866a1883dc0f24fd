using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Время доставки
    /// </summary>
    public class TimeSlot
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Интервал доставки
        /// </summary>
        [JsonProperty("from")]
        public string From { get; set; }

        /// <summary>
        /// Интервал доставки
        /// </summary>
        [JsonProperty("to")]
        public string To { get; set; }
    }
}
