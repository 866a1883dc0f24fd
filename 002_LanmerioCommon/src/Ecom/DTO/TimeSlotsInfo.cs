/*
 * Available dates for delivery or pickup, each with its own time slots.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class TimeSlotsInfo {

        [JsonProperty("dates")]
        public CheckoutDate[]? Dates { get; set; }

    }

}
