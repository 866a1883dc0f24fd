/*
 * Points response that adds the "data" payload to the error list inherited from the base response.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutPointsResponseDto : CheckoutSegmentPointsBaseResponseDto {

        [JsonProperty("data")]
        public CheckoutPointsContentResponseDto? Content { get; set; }

    }

}
