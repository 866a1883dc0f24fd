// Stand-in for the app's e-commerce cart: the cart holds what was put in it and its totals follow.
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Products;
using Microsoft.AspNetCore.Http;

namespace Lanmerio.Backend;

public static class Cart
{
    public static CartProductDto ToCartProduct(ProductDto p, int merchant, double count) => new()
    {
        Id = p.Id,
        GimaId = p.GimaId,
        Name = p.Title,
        Code = p.Code,
        CategoryCodes = p.CategoryCodes?.Select(c => c.Code).ToList() ?? new(),
        Price = new PriceDto { Value = State.Price(p) * count, Currency = p.Price?.Currency ?? "RUB", UnitType = p.Price?.UnitType ?? ProductUnitType.Unit },
        PricePerOne = State.Price(p),
        Active = p.IsActive ?? true,
        SaleActive = p.IsSaleActive ?? true,
        Stock = new StockDto { Qty = Stock(p, merchant), StoreId = merchant, NotAvailable = !(Stock(p, merchant) > 0) },
        Tags = new(),
        OldPrice = p.OldPrice == null ? null : new PriceDto { Value = p.OldPrice.Value * count, Currency = p.OldPrice.Currency, UnitType = p.OldPrice.UnitType },
        Weight = 1,
        Image = new Image { Id = p.Media?.FirstOrDefault() },
        ProductId = p.ProductId,
        BasketStep = p.BasketStep,
        Discount = p.Discount,
        IsAdult = p.IsAdult,
        IsNew = p.IsNew,
        Modifications = p.Modifications,
        Cashback = p.Cashback,
        Collectible = p.Collectible,
        PlusOnePromotion = p.PlusOnePromotion
    };

    public static double Stock(ProductDto p, int merchant) =>
        p.Stock?.Shops?.FirstOrDefault(x => x.Id == merchant)?.Qty ?? p.Stock?.Qty ?? 0;

    public static decimal Total(State s, IEnumerable<CartLine> lines, int merchant) =>
        lines.Select(l => (l, p: s.Product(l.OfferId))).Where(x => x.p != null && Stock(x.p, merchant) > 0)
            .Sum(x => (decimal)(State.Price(x.p) * x.l.Count));

    /// <summary>The cart in the shop of merchant for a receive method (1 delivery ... 4 express; delivery is charged for 1 and 4).</summary>
    public static CartDto Build(State s, IEnumerable<CartLine> lines, int merchant, int method)
    {
        var items = new List<CartItemDto>();
        var unavailable = new List<CartItemDto>();
        double weight = 0;
        foreach (var line in lines)
        {
            var p = s.Product(line.OfferId);
            if (p == null) continue;
            var item = new CartItemDto { Count = line.Count, Product = ToCartProduct(p, merchant, line.Count), SelectedModifications = line.Modifications, Comment = line.Comment };
            if (Stock(p, merchant) > 0) items.Add(item); else unavailable.Add(item);
            // A line sold by weight weighs its count in kilograms; a piece weighs the cart product's weight.
            if (Stock(p, merchant) > 0) weight += p.Price?.UnitType == ProductUnitType.Kilogram_1 ? line.Count : line.Count * (item.Product.Weight ?? 0);
        }
        var sum = Total(s, lines, merchant);
        var adult = items.Where(i => i.Product.IsAdult == true).ToList();
        var shop = s.Shop(merchant);
        var delivery = Orders.DeliveryPrice(shop, method, sum);
        return new CartDto
        {
            Summary = new Summary
            {
                Sum = new Money { Value = sum },
                Total = new Money { Value = sum },
                BonusGet = (int)(sum / 100),
                AdultSum = new MoneyWithQuantity { Value = adult.Sum(i => (decimal)(i.Product.Price.Value ?? 0)), Quantity = adult.Count },
                NonAdultSum = new MoneyWithQuantity { Value = items.Except(adult).Sum(i => (decimal)(i.Product.Price.Value ?? 0)), Quantity = items.Count - adult.Count },
                Discounts = new(),
                PromoCodes = new(),
                TotalWeight = (decimal)weight,
                DeliveryPrice = delivery,
                DeliveryTotalPrice = delivery
            },
            Items = items,
            ItemsUnavailable = unavailable,
            MinCart = new MinCart()
        };
    }

    /// <summary>Sets each offer's count (0 removes it); a count over the stock is refused.</summary>
    private static List<Changed> Apply(State s, List<CartLine> cart, IEnumerable<ProductOfferDto> offers, int merchant)
    {
        var changed = new List<Changed>();
        foreach (var offer in offers ?? Enumerable.Empty<ProductOfferDto>())
        {
            var p = offer.OfferId == null ? s.ProductByCode(offer.ProductId?.ToString()) : s.Product(offer.OfferId.Value);
            if (p == null)
            {
                changed.Add(new Changed { Add = false, OfferId = offer.OfferId ?? 0, Msg = new[] { "Товар не найден" } });
                continue;
            }
            var line = new CartLine { OfferId = p.Id ?? 0, Count = offer.Count, Comment = offer.Comment, Modifications = offer.SelectedModifications ?? new() };
            var existing = cart.FirstOrDefault(l => l.Key == line.Key);
            if (offer.Count > 0 && offer.Count > Stock(p, merchant))
            {
                changed.Add(new Changed { Add = false, OfferId = line.OfferId, Msg = new[] { "Недостаточно товара в магазине" } });
                continue;
            }
            if (offer.Count <= 0) cart.RemoveAll(l => l.Key == line.Key);
            else if (existing != null) { existing.Count = offer.Count; existing.Comment = offer.Comment ?? existing.Comment; }
            else cart.Add(line);
            changed.Add(new Changed { Add = true, OfferId = line.OfferId, Msg = Array.Empty<string>() });
        }
        return changed;
    }

    public static void Map(RouteGroupBuilder ecom, State s)
    {
        ecom.MapGet("/cart/data", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate) return Wire.Json(Build(s, user.Cart, s.Shop(user.ShopId).MerchantId, user.DeliveryMethod));
        });

        ecom.MapPost("/cart/data-guest-change-merchant", async (HttpRequest r) =>
        {
            var request = await Wire.Read<CartItemNotAuthRequest>(r);
            lock (s.Gate)
            {
                var merchant = int.TryParse(request?.Merchant, out var m) ? m : s.Shop(null).MerchantId;
                var cart = new List<CartLine>();
                var changed = Apply(s, cart, request?.Items, merchant);
                return Wire.Json(new CartResponse { Cart = Build(s, cart, merchant, 1), WasBasketChanged = changed.Any(c => !c.Add) });
            }
        });

        ecom.MapPost("/cart/item", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var request = await Wire.Read<CartItemRequest>(r);
            lock (s.Gate)
            {
                var changed = Apply(s, user.Cart, request?.Items, s.Shop(user.ShopId).MerchantId);
                return Wire.Json(new { basket = Build(s, user.Cart, s.Shop(user.ShopId).MerchantId, user.DeliveryMethod), changed });
            }
        });

        ecom.MapPost("/cart/item-comment", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var request = await Wire.Read<CartItemAddCommentRequest>(r);
            lock (s.Gate)
            {
                foreach (var item in request?.Items ?? Array.Empty<ProductOfferBaseDto>())
                {
                    var key = new CartLine { OfferId = item.OfferId ?? 0, Modifications = item.SelectedModifications ?? new() }.Key;
                    var line = user.Cart.FirstOrDefault(l => l.Key == key);
                    if (line != null) line.Comment = item.Comment;
                }
            }
            return Wire.Json(new { success = true });
        });

        ecom.MapDelete("/cart/all", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate) user.Cart.Clear();
            return Wire.Json(new CartClearResponseDto());
        });

        ecom.MapDelete("/cart/adult", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate) user.Cart.RemoveAll(l => s.Product(l.OfferId)?.IsAdult == true);
            return Wire.Json(new CartClearResponseDto());
        });

        ecom.MapGet("/cart/stamp-discount", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            return Wire.Json(new StampDiscountDto { Data = new StampDiscountDataDto { Stamps = 0, CountDescription = "0 марок", Items = new() } });
        });
    }
}
