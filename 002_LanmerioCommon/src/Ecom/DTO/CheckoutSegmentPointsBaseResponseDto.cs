/*
 * Base for the segment and points responses, holding an optional list of error codes that both of
 * them inherit.
 */
#region

using Newtonsoft.Json;
using System.Collections.Generic;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutSegmentPointsBaseResponseDto {

        [JsonProperty("errors", Required = Required.Default)]
        public List<CheckoutSegmentResponseErrorDto>? Errors { get; set; }

    }
}
