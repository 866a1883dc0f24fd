/*
 * One error entry, identified only by its string code.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutSegmentResponseErrorDto {

        [JsonProperty("code")]
        public string? Code { get; set; }

    }
}
