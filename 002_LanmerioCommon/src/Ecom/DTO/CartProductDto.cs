/*
 * Product snapshot carried inside a cart item. No field has a Required setting and nearly all are
 * nullable, so absent keys arrive as null and CartItemDtoMapper.ToProductModel decides which are
 * mandatory. IsNew alone is a plain bool and is false when absent.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.ProducModels;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class CartProductDto
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("gimaId")]
        public string GimaId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("categoryCodes")]
        public List<string> CategoryCodes { get; set; }

        /// <summary>
        /// ToProductModel reads this as a line total: it divides the value by Count when
        /// PricePerOne is missing, and the unit type controls the Gram_100 scaling.
        /// </summary>
        [JsonProperty("price")]
        public PriceDto Price { get; set; }

        [JsonProperty("pricePerOne")]
        public double? PricePerOne { get; set; }

        [JsonProperty("active")]
        public bool? Active { get; set; }

        [JsonProperty("saleActive")]
        public bool? SaleActive { get; set; }

        [JsonProperty("stock")]
        public StockDto Stock { get; set; }

        [JsonProperty("tags")]
        public List<Tag> Tags { get; set; }

        /// <summary>
        /// Also treated as a line total and divided by Count.
        /// </summary>
        [JsonProperty("oldPrice")]
        public PriceDto OldPrice { get; set; }

        /// <summary>
        /// An image present without an id makes ToProductModel return only the shadow offer.
        /// </summary>
        [JsonProperty("image")]
        public Image Image { get; set; }

        /// <summary>
        /// String form, converted with TryGetProductId when offers are built.
        /// </summary>
        [JsonProperty("productId")]
        public string ProductId { get; set; }

        [JsonProperty("weight")]
        public double? Weight { get; set; }

        [JsonProperty("basketStep")]
        public double? BasketStep { get; set; }

        [JsonProperty("discount")]
        public DiscountDto Discount { get; set; }

        [JsonProperty("isAdult")]
        public bool? IsAdult { get; set; }

        [JsonProperty("is_new")]
        public bool IsNew { get; set; }

        [JsonProperty("modifications")]
        public List<ProductModificationDto> Modifications { get; set; }

        [JsonProperty("cashback")]
        public CashbackDto Cashback { get; set; }

        [JsonProperty("collectible")]
        public CollectibleInfoDto Collectible { get; set; }

        [JsonProperty("plus_one_promotion")]
        public PlusOnePromotionDto PlusOnePromotion { get; set; }
    }
}
