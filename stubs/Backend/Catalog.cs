// Stand-in for the app's e-commerce catalogue (categories, product lists, product details,
// sorting, filters, search and its hints).
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Ecom.Search.DTO;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Backend;

public static class Catalog
{
    /// <summary>The category with this code and all below it.</summary>
    public static IEnumerable<CategoryDto> Flatten(IEnumerable<CategoryDto> categories) =>
        (categories ?? Enumerable.Empty<CategoryDto>()).SelectMany(c => new[] { c }.Concat(Flatten(c.Items)));

    /// <summary>The path from a top category down to the one with this code, that one with its subtree.</summary>
    private static CategoryDto PathTo(CategoryDto node, string code)
    {
        if (node.Code == code) return node;
        foreach (var child in node.Items ?? new())
        {
            var found = PathTo(child, code);
            if (found != null) return Copy(node, new List<CategoryDto> { found });
        }
        return null;
    }

    private static CategoryDto Copy(CategoryDto c, List<CategoryDto> items) => new()
    {
        Id = c.Id, Name = c.Name, Code = c.Code, IsAdult = c.IsAdult, Icon = c.Icon, Image = c.Image,
        TopCategoryImageId = c.TopCategoryImageId, TopCategoryImageUrl = c.TopCategoryImageUrl,
        ProductsCount = c.ProductsCount, DefaultSortMap = c.DefaultSortMap, Items = items
    };

    public static bool InCategory(State s, ProductDto p, string code)
    {
        if (string.IsNullOrEmpty(code)) return true;
        var node = Flatten(s.Seed.Categories).FirstOrDefault(c => c.Code == code);
        var codes = node == null ? new HashSet<string> { code } : Flatten(new[] { node }).Select(c => c.Code).ToHashSet();
        return p.CategoryCodes?.Any(c => codes.Contains(c.Code)) == true;
    }

    /// <summary>The product as the shop of merchantId sells it: its stock there, and the stores holding it.</summary>
    public static ProductDto ForShop(State s, ProductDto p, int merchantId, Account user)
    {
        var copy = JObject.FromObject(p).ToObject<ProductDto>();
        var here = p.Stock?.Shops?.FirstOrDefault(x => x.Id == merchantId);
        if (copy.Stock != null && here != null)
        {
            copy.Stock.Qty = here.Qty;
            copy.Stock.StoreId = merchantId;
            copy.Stock.NotAvailable = !(here.Qty > 0);
        }
        // Its stores are those that hold it.
        if (copy.Stock?.Shops != null) copy.Stock.Shops = copy.Stock.Shops.Where(x => x.Qty > 0).ToList();
        copy.InWaitList = user?.WaitList.Contains(p.GimaId);
        // The rating and its counts come from the product's stored reviews.
        var rates = s.Reviews.Where(x => (string)x["gima_id"] == p.GimaId).Select(x => (int)x["rate"]).ToList();
        copy.Rate = new Lanmerio.Common.Ecom.Reviews.DTO.RateDto
        {
            Rating = rates.Count == 0 ? 0 : Math.Round(rates.Average(), 1), ReviewsCount = rates.Count,
            Rate5 = rates.Count(x => x == 5), Rate4 = rates.Count(x => x == 4), Rate3 = rates.Count(x => x == 3), Rate2 = rates.Count(x => x == 2), Rate1 = rates.Count(x => x == 1)
        };
        return copy;
    }

    private static IEnumerable<ProductDto> Sort(IEnumerable<ProductDto> items, string field, string direction)
    {
        var desc = string.Equals(direction, "desc", StringComparison.OrdinalIgnoreCase);
        Func<ProductDto, object> key = field switch
        {
            "price" => p => State.Price(p),
            "name" or "title" => p => p.Title,
            _ => null
        };
        if (key == null) return items;
        return desc ? items.OrderByDescending(key) : items.OrderBy(key);
    }

    private static IEnumerable<string> Values(object value) => value switch
    {
        null => Enumerable.Empty<string>(),
        string text => new[] { text },
        JArray array => array.Select(x => x.ToString()),
        JToken token => new[] { token.ToString() },
        _ => new[] { value.ToString() }
    };

    /// <summary>Applies the filters the app sends: category, brand, promo_only, cashback_only.</summary>
    private static IEnumerable<ProductDto> Filter(State s, IEnumerable<ProductDto> items, IReadOnlyDictionary<string, object> filters)
    {
        foreach (var (key, value) in filters ?? new Dictionary<string, object>())
        {
            var values = Values(value).ToList();
            items = key switch
            {
                "category" => items.Where(p => values.Any(v => InCategory(s, p, v))),
                "brand" => items.Where(p => values.Contains(p.Brand?.Code)),
                "promo_only" => items.Where(p => p.OldPrice != null || p.Discount != null),
                "cashback_only" => items.Where(p => p.Cashback != null),
                _ => items
            };
        }
        return items;
    }

    private static IResult Page(State s, IEnumerable<ProductDto> items, HttpRequest r, Account user)
    {
        var merchant = Wire.QueryInt(r, "merchantId", s.Shop(user?.ShopId).MerchantId);
        var list = Sort(items, Wire.Query(r, "orderField"), Wire.Query(r, "orderDirection")).ToList();
        var offset = Wire.QueryInt(r, "offset", 0);
        var perPage = Wire.QueryInt(r, "perPage", 25);
        return Wire.Json(new ProductResultDto { Range = list.Count, Items = list.Skip(offset).Take(perPage).Select(p => ForShop(s, p, merchant, user)).ToList() });
    }

    public static void Map(RouteGroupBuilder ecom, State s)
    {
        ecom.MapGet("/categories", (HttpRequest r) =>
        {
            var code = Wire.Query(r, "node_code");
            lock (s.Gate)
            {
                if (string.IsNullOrEmpty(code)) return Wire.Json(s.Seed.Categories);
                var path = s.Seed.Categories.Select(c => PathTo(c, code)).FirstOrDefault(c => c != null);
                return Wire.Json(path == null ? new List<CategoryDto>() : new List<CategoryDto> { path });
            }
        });

        ecom.MapGet("/categories/preview", (HttpRequest r) =>
        {
            var code = Wire.Query(r, "node_code");
            lock (s.Gate)
            {
                var node = Flatten(s.Seed.Categories).FirstOrDefault(c => c.Code == code);
                return Wire.Json(new CategoriesPreviewDto { SubCategories = (node?.Items ?? new()).Select(c => new CategoriesPreviewItemDto { Category = c }).ToList() });
            }
        });

        ecom.MapGet("/brands/{brand}", (string brand) =>
        {
            lock (s.Gate)
            {
                var codes = s.Seed.Products.Where(p => p.Brand?.Code == brand).SelectMany(p => p.CategoryCodes ?? new()).Select(c => c.Code).ToHashSet();
                return Wire.Json(new BrandResponseDto { Id = Math.Abs(brand.GetHashCode() % 100000), Categories = Flatten(s.Seed.Categories).Where(c => codes.Contains(c.Code)).ToList() });
            }
        });

        ecom.MapGet("/catalog/products", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            lock (s.Gate)
            {
                var items = s.Seed.Products.AsEnumerable();
                var category = Wire.Query(r, "filter[category]");
                if (!string.IsNullOrEmpty(category)) items = items.Where(p => InCategory(s, p, category));
                var brand = Wire.Query(r, "filter[brand][]");
                if (!string.IsNullOrEmpty(brand)) items = items.Where(p => p.Brand?.Code == brand);
                if (Wire.Query(r, "filter[promo_only]") == "1") items = items.Where(p => p.OldPrice != null || p.Discount != null);
                if (Wire.Query(r, "filter[cashback_only]") == "1") items = items.Where(p => p.Cashback != null);
                var sub = r.Query["filter[category][]"].Where(x => !string.IsNullOrEmpty(x)).ToList();
                if (sub.Count > 0) items = items.Where(p => sub.Any(c => InCategory(s, p, c)));
                return Page(s, items, r, user);
            }
        });

        ecom.MapPost("/catalog/products", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            var body = await Wire.Read<ProductRequestDto>(r);
            lock (s.Gate) return Page(s, Filter(s, s.Seed.Products, body?.Filters), r, user);
        });

        ecom.MapGet("/catalog/product-detail", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            lock (s.Gate)
            {
                var p = s.ProductByCode(Wire.Query(r, "code")) ?? s.ProductByCode(Wire.Query(r, "gima_id"));
                if (p == null) return Wire.Json(new { error = 404, message = "product not found" }, 404);
                return Wire.Json(ForShop(s, p, Wire.QueryInt(r, "merchantId", s.Shop(user?.ShopId).MerchantId), user));
            }
        });

        ecom.MapPost("/catalog/get-products", async (HttpRequest r) =>
        {
            var ids = await Wire.Read<List<string>>(r) ?? new();
            lock (s.Gate)
            {
                var merchant = Wire.QueryInt(r, "merchantId", s.Shop(null).MerchantId);
                return Wire.Json(ids.Select(s.ProductByCode).Where(p => p != null).Select(p => ForShop(s, p, merchant, null)).ToArray());
            }
        });

        ecom.MapPost("/catalog/order-fields", () => Wire.Json(new ProductSortTypesDto
        {
            Items = new()
            {
                new ProductSortTypeDto { Serial = 1, Name = "По популярности", Field = "popularity", Direction = "desc" },
                new ProductSortTypeDto { Serial = 2, Name = "Сначала дешевле", Field = "price", Direction = "asc" },
                new ProductSortTypeDto { Serial = 3, Name = "Сначала дороже", Field = "price", Direction = "desc" },
                new ProductSortTypeDto { Serial = 4, Name = "По названию", Field = "name", Direction = "asc" }
            }
        }));

        ecom.MapPost("/catalog/filter", async (HttpRequest r) =>
        {
            var body = await Wire.Read<FilterRequestDto>(r);
            var category = Wire.Query(r, "categoryCode");
            lock (s.Gate)
            {
                var inCategory = s.Seed.Products.Where(p => InCategory(s, p, category)).ToList();
                var count = Filter(s, inCategory, body?.Filters).Count();
                // The brand filter: the brands of the category's products, each with its product count.
                var brands = new ProductFilterDto
                {
                    Name = "Бренд", Code = "brand", Type = Lanmerio.Common.Ecom.ProducModels.Filters.ProductFilterType.MultiCheck, IsForActive = true, Disabled = false, Sort = 1,
                    Items = inCategory.Where(p => p.Brand != null).GroupBy(p => p.Brand.Code)
                        .Select(g => new ProductResultFilterMultiItemDTO { Name = g.First().Brand.Name, Code = g.Key, IsForActive = true, Disabled = false, Counter = g.Count() }).ToList()
                };
                return Wire.Json(new ProductFilterResponseDto
                {
                    Filters = brands.Items.Count == 0 ? new() : new() { brands },
                    RequiredRedirectFor = new(),
                    ProductCounter = count,
                    SelectedFilters = body?.Filters?.ToDictionary(x => x.Key, x => x.Value) ?? new()
                });
            }
        });

        // Price checker: a product's barcode (EAN-13) here is 4600000000000 + its id, e.g. 4600000001001.
        ecom.MapPost("/catalog/all-products-by-ean", async (HttpRequest r) =>
        {
            var request = await Wire.Read<PriceCheckerRequestDto>(r);
            lock (s.Gate)
            {
                return Wire.Json((request?.Eans ?? new()).Select(ean => (ean, p: s.Product(ean - 4600000000000))).Where(x => x.p != null)
                    .Select(x => new PriceCheckerResponseDto { Ean = x.ean, Name = x.p.Title, ImageId = x.p.Media?.FirstOrDefault(), Type = "product", Code = x.p.Code }).ToList());
            }
        });

        ecom.MapGet("/catalog/search", (HttpRequest r) => Search(s, r, Wire.Query(r, "query"), null));
        ecom.MapPost("/catalog/search", async (HttpRequest r) => Search(s, r, Wire.Query(r, "query"), await Wire.Read<SearchRequestDTO>(r)));

        ecom.MapGet("/catalog/search/autohints", (HttpRequest r) =>
        {
            var query = Wire.Query(r, "query") ?? "";
            lock (s.Gate)
            {
                var found = Found(s, query).ToList();
                return Wire.Json(new SearchAutohintsResultDTO
                {
                    Data = new SearchAutohintsDataDTO
                    {
                        Query = query,
                        Autofills = found.Take(5).Select(p => new SearchAutohintAutofillDTO { Text = p.Title, FullText = p.Title }).ToList(),
                        Categories = Flatten(s.Seed.Categories).Where(c => found.Any(p => p.CategoryCodes?.Any(x => x.Code == c.Code) == true))
                            .Take(3).Select(c => new SearchAutohintCategoryDTO { Id = (int)c.Id, Code = c.Code, Name = c.Name }).ToList()
                    }
                });
            }
        });
    }

    private static IEnumerable<ProductDto> Found(State s, string query)
    {
        var words = (query ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return s.Seed.Products.Where(p => words.Length > 0 && words.All(w => (p.Title ?? "").ToLowerInvariant().Contains(w) || (p.Brand?.Name ?? "").ToLowerInvariant().Contains(w)));
    }

    private static IResult Search(State s, HttpRequest r, string query, SearchRequestDTO body)
    {
        var user = Stores.User(s, r);
        lock (s.Gate)
        {
            var merchant = Wire.QueryInt(r, "merchantId", s.Shop(user?.ShopId).MerchantId);
            var found = Filter(s, Found(s, query), body?.Filters).ToList();
            var groups = found.GroupBy(p => p.CategoryCodes?.FirstOrDefault()?.Code ?? "").Select(g =>
            {
                var category = Flatten(s.Seed.Categories).FirstOrDefault(c => c.Code == g.Key);
                var parent = Flatten(s.Seed.Categories).FirstOrDefault(c => c.Items?.Any(i => i.Code == g.Key) == true);
                return new CategoryWithProductDto
                {
                    Name = category?.Name,
                    ParentCategoryCode = parent?.Code,
                    ParentCategoryName = parent?.Name,
                    Products = g.Select(p => JObject.FromObject(ForShop(s, p, merchant, user)).ToObject<ProductSearchDto>()).ToList()
                };
            }).ToList();
            return Wire.Json(new SearchResultDTO
            {
                Items = groups,
                Filters = new(),
                SelectedFilters = body?.Filters ?? new(),
                Sort = body?.Sort,
                Count = found.Count
            });
        }
    }
}
