/*
 * Data shapes that Json.NET fills from the favorite products response. The root holds data and
 * meta objects, data holds the list of product entries, and small nested types cover prices,
 * discounts, cashback, categories and descriptions. Each JsonProperty attribute binds a property
 * to a wire key. The keys mix camelCase and snake_case, so they must stay exactly as written.
 * Nearly every property is nullable, so a missing key leaves null instead of a default value.
 */
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Products;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Profile;

/// <summary>
/// Root object. Either part stays null when its key is absent.
/// </summary>
public class FavoriteProductsDto
{
    [JsonProperty("data")]
    public Data? Data { get; set; }

    [JsonProperty("meta")]
    public Meta? Meta { get; set; }
}

/// <summary>
/// Page-level part of the response: the product list plus the range values and price bounds sent
/// alongside it.
/// </summary>
public class Data
{
    [JsonProperty("items")]
    public List<FavoriteProductDto>? Items { get; set; }

    [JsonProperty("range")]
    public long? Range { get; set; }

    [JsonProperty("activeRange")]
    public long? ActiveRange { get; set; }

    [JsonProperty("minPrice")]
    public double? MinPrice { get; set; }

    [JsonProperty("maxPrice")]
    public double? MaxPrice { get; set; }
}

/// <summary>
/// One favorite product entry. Several of its nested types come from the ecom DTO namespaces rather
/// than this file.
/// </summary>
public class FavoriteProductDto
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("categoryCodes")]
    public List<CategoryCodeDto>? CategoryCodes { get; set; }

    /// <summary>
    /// A list of groups, where each inner list holds its own code and name pairs.
    /// </summary>
    [JsonProperty("additionalCategories")]
    public List<List<AdditionalCategory>>? AdditionalCategories { get; set; }

    [JsonProperty("gima_id")]
    public long? GimaId { get; set; }

    [JsonProperty("title")]
    public string? Title { get; set; }

    [JsonProperty("price")]
    public FavoritePriceDto? Price { get; set; }

    [JsonProperty("clientAccountID")]
    public long? ClientAccountId { get; set; }

    /// <summary>
    /// Kept as the raw string; no date parsing happens here.
    /// </summary>
    [JsonProperty("created_at")]
    public string? CreatedAt { get; set; }

    [JsonProperty("basketStep")]
    public double? BasketStep { get; set; }

    [JsonProperty("stock")]
    public StockDto? Stock { get; set; }

    [JsonProperty("saleActive")]
    public bool? SaleActive { get; set; }

    [JsonProperty("active")]
    public bool? Active { get; set; }

    [JsonProperty("isAdult")]
    public bool? IsAdult { get; set; }

    /// <summary>
    /// The only non-nullable flag here, so a missing is_new key leaves it false instead of null.
    /// </summary>
    [JsonProperty("is_new")]
    public bool IsNew { get; set; }

    /// <summary>
    /// Uses the same price shape as Price.
    /// </summary>
    [JsonProperty("oldPrice")]
    public FavoritePriceDto? OldPrice { get; set; }

    [JsonProperty("discount")]
    public DiscountDto? Discount { get; set; }

    [JsonProperty("cashback")]
    public CashbackDto? Cashback { get; set; }

    [JsonProperty("plus_one_promotion")]
    public PlusOnePromotionDto? PlusOnePromotion { get; set; }

    [JsonProperty("catalogImageId")]
    public long? CatalogImageId { get; set; }

    [JsonProperty("catalogImageUrl")]
    public string? CatalogImageUrl { get; set; }

    [JsonProperty("media")]
    public List<long>? Media { get; set; }

    [JsonProperty("mediaUrls")]
    public List<string>? MediaUrls { get; set; }

    [JsonProperty("description")]
    public Description? Description { get; set; }

    /// <summary>
    /// Fully qualified, so RateDto is resolved from the reviews DTO namespace.
    /// </summary>
    [JsonProperty("rate")]
    public Lanmerio.Common.Ecom.Reviews.DTO.RateDto? Rate { get; set; }

    [JsonProperty("collectible")]
    public CollectibleInfoDto? Collectible { get; set; }

    [JsonProperty("in_waitlist")]
    public bool? InWaitList { get; set; }
}

public class AdditionalCategory
{
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}

/// <summary>
/// Cashback settings: point and percent amounts, plus a limit with its limit_type.
/// </summary>
public class Cashback
{
    [JsonProperty("point")]
    public long? Point { get; set; }

    [JsonProperty("percent")]
    public long? Percent { get; set; }

    [JsonProperty("limit_type")]
    public string? LimitType { get; set; }

    [JsonProperty("limit")]
    public double? Limit { get; set; }
}

public class CategoryCode
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}

public class Description
{
    [JsonProperty("content")]
    public string? Content { get; set; }
}

/// <summary>
/// date_start and date_end are parsed by Json.NET into DateTimeOffset values. value_type is kept as
/// a number.
/// </summary>
public class Discount
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("change")]
    public long? Change { get; set; }

    [JsonProperty("size")]
    public long? Size { get; set; }

    [JsonProperty("value")]
    public long? Value { get; set; }

    [JsonProperty("value_type")]
    public long? ValueType { get; set; }

    [JsonProperty("date_start")]
    public DateTimeOffset? DateStart { get; set; }

    [JsonProperty("date_end")]
    public DateTimeOffset? DateEnd { get; set; }
}

public class FavoritePriceDto
{
    [JsonProperty("value")]
    public double? Value { get; set; }

    [JsonProperty("currency")]
    public string? Currency { get; set; }

    /// <summary>
    /// StringEnumConverter maps the text in "per" to a ProductUnitType member by name. A missing or
    /// null key keeps UnitType null.
    /// </summary>
    [JsonProperty("per")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ProductUnitType? UnitType { get; set; }
}

/// <summary>
/// Meta block: the total product count, the product IDs under gima_ids, and per-category counts.
/// </summary>
public class Meta
{
    [JsonProperty("products_count")]
    public long? ProductsCount { get; set; }

    [JsonProperty("gima_ids")]
    public List<long>? GimaIds { get; set; }

    [JsonProperty("categories")]
    public List<CategoryDto>? Categories { get; set; }
}

/// <summary>
/// Category summary, including how many products fall into it.
/// </summary>
public class CategoryDto
{
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("count")]
    public long? Count { get; set; }
}
