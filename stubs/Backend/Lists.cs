// Stand-in for the app's e-commerce customer lists: favorites and the wait list keep what was
// added, per account.
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.WaitList.Api;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using FavoriteCategoryDto = Lanmerio.Common.Profile.CategoryDto;
using FavoriteData = Lanmerio.Common.Profile.Data;

namespace Lanmerio.Backend;

public static class Lists
{
    private static readonly string[] FavoriteKeys = { "id", "code", "categoryCodes", "title", "price", "stock", "saleActive", "active", "isAdult", "is_new", "oldPrice", "discount", "media", "description", "rate", "basketStep" };

    private static FavoriteProductDto ToFavorite(ProductDto p, bool inWaitList)
    {
        var source = JObject.FromObject(p);
        var target = new JObject();
        foreach (var key in FavoriteKeys)
            if (source[key] is { Type: not JTokenType.Null } value) target[key] = value;
        target["gima_id"] = p.GimaId;
        target["in_waitlist"] = inWaitList;
        return target.ToObject<FavoriteProductDto>();
    }

    private static int GimaInt(ProductDto p) => int.TryParse(p.GimaId, out var i) ? i : 0;

    private static WaitListDtos.ProductData Counts(State s, Account user, int merchant) => new()
    {
        QtyAllProductsInWaitList = user.WaitList.Count,
        QtyActiveProductsInWaitList = user.WaitList.Select(s.ProductByCode).Count(p => p != null && Cart.Stock(p, merchant) > 0),
        GimaIds = user.WaitList.Select(g => int.TryParse(g, out var i) ? i : 0).ToList()
    };

    public static void Map(RouteGroupBuilder ecom, State s)
    {
        ecom.MapPost("/customers/favorites:add", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<FavoritesDtos.AddRequestDto>(r);
            lock (s.Gate)
            {
                if (s.ProductByCode(body?.GimaId) == null) return Wire.Json(new FavoritesDtos.AddDto { Errors = new() { new() { Code = "not_found", Message = "Товар не найден" } } }, 404);
                if (!user.Favorites.Contains(body.GimaId)) user.Favorites.Add(body.GimaId);
                return Wire.Json(new FavoritesDtos.AddDto { Errors = new() });
            }
        });

        ecom.MapDelete("/customers/favorites:delete", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<FavoritesDtos.AddRequestDto>(r);
            lock (s.Gate) user.Favorites.Remove(body?.GimaId);
            return Wire.Json(new FavoritesDtos.DeleteDto { Errors = new() });
        });

        ecom.MapPost("/customers/favorites", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<FavoritesDtos.FavoritesRequestDto>(r);
            lock (s.Gate)
            {
                var merchant = s.Shop(user.ShopId).MerchantId;
                var products = user.Favorites.Select(s.ProductByCode).Where(p => p != null).Select(p => Catalog.ForShop(s, p, merchant, user)).ToList();
                if (body?.OrderField == "price")
                    products = (body.OrderDirection == "desc" ? products.OrderByDescending(State.Price) : products.OrderBy(State.Price)).ToList();
                var categories = products.GroupBy(p => p.CategoryCodes?.FirstOrDefault()?.Code).Where(g => g.Key != null)
                    .Select(g => new FavoriteCategoryDto { Code = g.Key, Name = g.First().CategoryCodes.First().Name, Count = g.Count() }).ToList();
                return Wire.Json(new FavoriteProductsDto
                {
                    Data = new FavoriteData
                    {
                        Items = products.Select(p => ToFavorite(p, user.WaitList.Contains(p.GimaId))).ToList(),
                        Range = products.Count,
                        ActiveRange = products.Count(p => Cart.Stock(p, merchant) > 0),
                        MinPrice = products.Count == 0 ? 0 : products.Min(State.Price),
                        MaxPrice = products.Count == 0 ? 0 : products.Max(State.Price)
                    },
                    Meta = new Meta { ProductsCount = products.Count, GimaIds = products.Select(p => (long)GimaInt(p)).ToList(), Categories = categories }
                });
            }
        });

        ecom.MapGet("/customers/favorite-fields", (HttpRequest r) =>
        {
            if (Stores.User(s, r) == null) return Stores.Unauthorized();
            return Wire.Json(new FavoritesDtos.FavoriteFieldsDto
            {
                Errors = new(),
                Sorts = new()
                {
                    new() { Name = "Сначала новые", Field = "created_at", Direction = "desc" },
                    new() { Name = "Сначала дешевле", Field = "price", Direction = "asc" },
                    new() { Name = "Сначала дороже", Field = "price", Direction = "desc" }
                }
            });
        });

        ecom.MapPost("/customers/waitlist:add", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<WaitListDtos.AddRequestDto>(r);
            lock (s.Gate)
            {
                var gima = body?.GimaId.ToString();
                if (s.ProductByCode(gima) == null) return Wire.Json(new WaitListDtos.AddDto { Errors = new() { new() { Code = "not_found", Message = "Товар не найден" } } }, 404);
                if (!user.WaitList.Contains(gima)) user.WaitList.Add(gima);
                return Wire.Json(new WaitListDtos.AddDto { Errors = new(), Data = Counts(s, user, s.Shop(user.ShopId).MerchantId) });
            }
        });

        ecom.MapDelete("/customers/waitlist:delete", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<WaitListDtos.DeleteRequestDto>(r);
            lock (s.Gate)
            {
                user.WaitList.Remove(body?.GimaId.ToString());
                return Wire.Json(new WaitListDtos.DeleteDto { Errors = new(), Data = Counts(s, user, s.Shop(user.ShopId).MerchantId) });
            }
        });

        ecom.MapPost("/customers/waitlist", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<WaitListDtos.WaitListRequestDto>(r);
            lock (s.Gate)
            {
                var merchant = body?.StoreId > 0 ? body.StoreId : s.Shop(user.ShopId).MerchantId;
                var products = user.WaitList.Select(s.ProductByCode).Where(p => p != null)
                    .Where(p => string.IsNullOrEmpty(body?.Category) || Catalog.InCategory(s, p, body.Category))
                    .Where(p => body?.OnlyActive != true || Cart.Stock(p, merchant) > 0)
                    .Select(p => Catalog.ForShop(s, p, merchant, user)).ToList();
                var counts = Counts(s, user, merchant);
                var groups = products.GroupBy(p => p.CategoryCodes?.FirstOrDefault()?.Code ?? "").ToList();
                return Wire.Json(new WaitListDtos.WaitListProductsDto
                {
                    Data = new WaitListDtos.WaitListData
                    {
                        QtyAllProductsInWaitList = counts.QtyAllProductsInWaitList,
                        QtyActiveProductsInWaitList = counts.QtyActiveProductsInWaitList,
                        GimaIds = counts.GimaIds,
                        Categories = groups.Select(g => new WaitListDtos.WaitListCategory { Id = (int?)g.First().CategoryCodes?.FirstOrDefault()?.Id, Code = g.Key, Name = g.First().CategoryCodes?.FirstOrDefault()?.Name, ProductsCounter = g.Count(), Products = g.ToList() }).ToList(),
                        CategoriesPreview = groups.Select(g => new WaitListDtos.WaitListCategoryPreview { Code = g.Key, Name = g.First().CategoryCodes?.FirstOrDefault()?.Name, ProductsCounter = g.Count() }).ToList()
                    }
                });
            }
        });

        ecom.MapPost("/customers/waitlist-notification", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<WaitListDtos.NotificationRequestDto>(r);
            lock (s.Gate)
            {
                var counts = Counts(s, user, body?.StoreId > 0 ? body.StoreId : s.Shop(user.ShopId).MerchantId);
                return Wire.Json(new WaitListDtos.NotificationResponseDto
                {
                    DataForNotification = new WaitListDtos.WaitListNotificationDto
                    {
                        NotificationRequired = counts.QtyActiveProductsInWaitList > 0,
                        QtyAllProductsInWaitList = counts.QtyAllProductsInWaitList,
                        QtyActiveProductsInWaitList = counts.QtyActiveProductsInWaitList
                    }
                });
            }
        });
    }
}
