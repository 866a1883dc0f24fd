/*
 * One day of checkout time slots: the date with its offset and the slots available on that day.
 */
#nullable enable

#region

using System;
using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutDate {

        [JsonProperty("date")]
        public DateTimeOffset Date { get; set; }

        [JsonProperty("times")]
        public TimeSlot[]? Times { get; set; }

    }

}
