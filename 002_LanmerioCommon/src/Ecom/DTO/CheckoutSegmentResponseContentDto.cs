/*
 * Segment payload: the active mechanic id as an integer plus four informer texts read from
 * "informer_" keys, each kept unparsed as a raw string.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutSegmentResponseContentDto {

        /// <summary>
        /// Stays 0 when "active_mechanic_id" is absent, since the property is not nullable.
        /// </summary>
        [JsonProperty("active_mechanic_id")]
        public int ActiveMechanicId { get; set; }

        [JsonProperty("informer_active_two_mechanic")]
        public string? InformerActiveTwoMechanicRawText { get; set; }

        [JsonProperty("informer_no_points")]
        public string? InformerNoPointsRawText { get; set; }
        
        [JsonProperty("informer_is_alcohol")]
        public string? InformerIsAlcoholRawText { get; set; }
        
        [JsonProperty("informer_comarch_no_connect")]
        public string? InformerComarchNoConnectRawText { get; set; }

    }
}
