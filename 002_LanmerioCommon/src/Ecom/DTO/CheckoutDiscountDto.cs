/*
 * One discount applied at checkout. It has a type, a numeric external type, a display name, a
 * promo code and optional amounts, merchant id and flags.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    public class CheckoutDiscountDto {

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public CheckoutDiscountType Type { get; set; }

        [JsonProperty("external_type")]
        public int ExternalType { get; set; }

        /// <summary>
        /// Name and Promocode start as empty strings, so they stay non-null when their keys are
        /// absent from the JSON.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("promo_code")]
        public string Promocode { get; set; } = string.Empty;

        /// <summary>
        /// Change and Value are nullable, so a missing key leaves null rather than 0.
        /// </summary>
        [JsonProperty("change", Required = Required.Default)]
        public decimal? Change { get; set; }

        [JsonProperty("value", Required = Required.Default)]
        public decimal? Value { get; set; }

        [JsonProperty("merchant_id", Required = Required.Default)]
        public int? MerchantId { get; set; }

        [JsonProperty("visible_in_catalog", Required = Required.Default)]
        public bool? VisibleInCatalog { get; set; }

        [JsonProperty("promo_code_only", Required = Required.Default)]
        public bool? PromocodeOnly { get; set; }

    }

}
