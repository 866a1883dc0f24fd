/*
 * Segment response that adds the "data" payload to the inherited error list.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutSegmentResponseDto : CheckoutSegmentPointsBaseResponseDto {

        [JsonProperty("data")]
        public CheckoutSegmentResponseContentDto? Content { get; set; }

    }
}
