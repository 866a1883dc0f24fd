/*
 * Price summary of a checkout: basket, delivery and total prices, the basket split into adult and
 * non-adult prices, plus promo codes, discounts and a stamp count.
 */
#nullable enable

#region

using Newtonsoft.Json;
using System.Collections.Generic;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutSummary {

        [JsonProperty("basketPrice")]
        public CheckoutPrice? BasketPrice { get; set; }

        [JsonProperty("deliveryPrice")]
        public CheckoutPrice? DeliveryPrice { get; set; }

        [JsonProperty("price")]
        public CheckoutPrice? Price { get; set; }

        [JsonProperty("adultBasketPrice")]
        public CheckoutPrice? AdultItemsPrice { get; set; }

        [JsonProperty("nonAdultBasketPrice")]
        public CheckoutPrice? NonAdultItemsPrice { get; set; }

        /// <summary>
        /// Each list stays null, not empty, when its key is absent.
        /// </summary>
        [JsonProperty("promoCodes")]
        public List<PromocodeDto>? Promocodes { get; set; }

        [JsonProperty("discounts")]
        public List<CheckoutDiscountDto>? Discounts { get; set; }
        
        /// <summary>
        /// Stays 0 when "stamps" is absent, since the property is not nullable.
        /// </summary>
        [JsonProperty("stamps")]
        public int Stamps { get; set; }

    }

}
