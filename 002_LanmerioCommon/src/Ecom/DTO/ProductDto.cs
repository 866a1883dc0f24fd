/*
 * Json.NET fills it by the keys named in the attributes, which must match the server's mix of
 * camelCase and snake_case keys exactly. Most value fields are nullable, so an absent key stays
 * distinct from false or zero, while IsNew and BasketStep are plain and read as false and 0 when
 * missing. Only Gluings starts as an empty list; every other list and nested object is null when
 * its key is missing.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.Reviews.DTO;
using Newtonsoft.Json;
using Description = Lanmerio.Common.Profile.Description;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Catalogue product as sent by the product endpoints; Products.Mapper turns it into a Product.
    /// </summary>
    public class ProductDto
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("productId")]
        public string ProductId { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("categoryCodes")]
        public List<CategoryCodeDto> CategoryCodes { get; set; }

        [JsonProperty("vendorCode")]
        public string VendorCode { get; set; }

        [JsonProperty("price")]
        public PriceDto Price { get; set; }

        [JsonProperty("stock")]
        public StockDto Stock { get; set; }

        [JsonProperty("active")]
        public bool? IsActive { get; set; }

        [JsonProperty("isAdult")]
        public bool? IsAdult { get; set; }

        [JsonProperty("is_new")]
        public bool IsNew { get; set; }

        [JsonProperty("saleActive")]
        public bool? IsSaleActive { get; set; }

        /// <summary>
        /// Same PriceDto shape as Price, so Mapper.Map applies the same defaults to it.
        /// </summary>
        [JsonProperty("oldPrice")]
        public PriceDto OldPrice { get; set; }

        [JsonProperty("media")]
        public List<int> Media { get; set; }

        /// <summary>
        /// Resolves to Lanmerio.Common.Profile.Description through the using alias at the top.
        /// </summary>
        [JsonProperty("description")]
        public Description Description { get; set; }

        [JsonProperty("characteristics")]
        public List<CharacteristicDto> Characteristics { get; set; }

        [JsonProperty("brand")]
        public BrandDto Brand { get; set; }

        [JsonProperty("gimaId")]
        public string GimaId { get; set; }

        /// <summary>
        /// Non-nullable: a missing basketStep reads as 0.
        /// </summary>
        [JsonProperty("basketStep")]
        public double BasketStep { get; set; }

        /// <summary>
        /// Mapper's DiscountDto overload accepts null and returns null for it.
        /// </summary>
        [JsonProperty("discount")]
        public DiscountDto Discount { get; set; }

        /// <summary>
        /// Its limit type is read by name through StringEnumConverter, unlike the plain enum fields
        /// here.
        /// </summary>
        [JsonProperty("collectible")]
        public CollectibleInfoDto Collectible { get; set; }

        [JsonProperty("cashback")]
        public CashbackDto Cashback { get; set; }

        [JsonProperty("energyValue")]
        public EnergyValueDto EnergyValue { get; set; }

        [JsonProperty("modifications")]
        public List<ProductModificationDto> Modifications { get; set; }

        [JsonProperty("regionalCategory")]
        public string RegionalCategory { get; set; }

        [JsonProperty("plus_one_promotion")]
        public PlusOnePromotionDto PlusOnePromotion { get; set; }

        /// <summary>
        /// A missing gluings key leaves an empty list instead of null; an explicit null in the JSON
        /// still sets null.
        /// </summary>
        [JsonProperty("gluings")]
        public List<GluingDto> Gluings { get; set; } = new();

        [JsonProperty("rate")]
        public RateDto Rate { get; set; }

        [JsonProperty("reviewingIsAllowed")]
        public bool? ReviewingIsAllowed { get; set; }

        [JsonProperty("in_waitlist")]
        public bool? InWaitList { get; set; }
    }
}
