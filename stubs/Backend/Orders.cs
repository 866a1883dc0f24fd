// Stand-in for the app's e-commerce checkout and order servers, and its billing service: a placed
// order is in the order list and can be cancelled; an online order stays unpaid until it is paid on
// the payment page, or a test marks it paid through /_test/orders/{id}/paid.
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Recommendations;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using EcomShopDto = Lanmerio.Common.Ecom.DTO.ShopDto;
using OrderProductDto = Lanmerio.Common.Profile.Orders.Dto.ProductDto;
using OrderShopDto = Lanmerio.Common.Profile.Orders.Dto.ShopDto;
using OrderDeliveryDto = Lanmerio.Common.Profile.Orders.Dto.DeliveryDto;
using OrderPaymentDto = Lanmerio.Common.Profile.Orders.Dto.PaymentDto;

namespace Lanmerio.Backend;

public static class Orders
{
    /// <summary>Where the app opens the payment page; the Android stand-in sends this host here.</summary>
    public const string PaymentPage = "https://mobile.retail.example/ecom/payment/";

    /// <summary>The app's return URL (its checkout thanks page), for an order committed without one (a seeded order).</summary>
    public const string ReturnPage = "https://api.delivery.retailer.example/v1/checkout/thanks?orderId={orderId}";

    public static decimal DeliveryPrice(EcomShopDto shop, int method, decimal sum) =>
        method is 1 or 4 && sum < (shop.Delivery?.CostFree ?? int.MaxValue) ? shop.Delivery?.CostMin ?? 0 : 0;

    private static CheckoutPrice Price(decimal value, int count = 0) => new() { Value = value, Currency = "RUB", Quantity = count };

    private static TimeSlotsInfo Slots() => new()
    {
        Dates = Enumerable.Range(0, 3).Select(d => new CheckoutDate
        {
            Date = new DateTimeOffset(DateTime.Today.AddDays(d + 1)),
            Times = new[] { new TimeSlot { Id = $"{d}-1", From = "10:00", To = "12:00" }, new TimeSlot { Id = $"{d}-2", From = "18:00", To = "20:00" } }
        }).ToArray()
    };

    public static OrderDto ToDto(State s, Account user, Order o)
    {
        var shop = s.Shop(o.ShopId);
        return new OrderDto
        {
            Id = o.Id,
            Number = o.Id.ToString(),
            CreatedAt = o.Date,
            Price = o.Sum + o.DeliveryPrice - o.PointsUsed,
            DeliveryPrice = o.DeliveryPrice,
            UsedPoints = o.PointsUsed,
            ProductsOnlyPrice = o.Sum,
            PaymentStatus = o.Paid ? PaymentStatus.Paid : PaymentStatus.NotPaid,
            AwaitingPayment = o.Online && !o.Paid && o.Status != (int)CustomerStatus.Canceled,
            PaymentUrl = o.Online && !o.Paid ? PaymentPage + o.Id : string.Empty,
            CustomerStatus = (CustomerStatus)o.Status,
            IsAdult = o.Items.Any(l => s.Product(l.OfferId)?.IsAdult == true),
            Shop = new OrderShopDto { Name = shop.Name, Address = shop.AddressString, CollectOrder = shop.CollectOrder },
            Deliveries = new List<OrderDeliveryDto>
            {
                new()
                {
                    DeliveryDate = o.DeliveryDate,
                    DeliveryTime = o.DeliveryTime,
                    DeliveryMethod = (DeliveryMethod)(o.ReceiveMethod is >= 1 and <= 4 ? o.ReceiveMethod : 2),
                    AddressInfo = o.ReceiveMethod is 1 or 4 && user.Address != null ? new DeliveryAddressDto { Address = user.Address.AddressString, City = user.Address.City } : new DeliveryAddressDto(),
                    Reciever = new RecieverDto { Name = user.Profile?.GivenName, Phone = user.Phone, Email = user.Profile?.Mail },
                    Products = o.Items.Select(l => (l, p: s.Product(l.OfferId))).Where(x => x.p != null).Select(x => new OrderProductDto
                    {
                        Name = x.p.Title,
                        Image = x.p.Media?.FirstOrDefault(),
                        Code = x.p.Code,
                        // A line's price is its total (the app shows price / qty per piece or kilogram); a piece weighs 1 kg.
                        Qty = x.l.Count,
                        Price = (decimal)(State.Price(x.p) * x.l.Count),
                        QtyInit = x.l.Count,
                        PriceInit = (decimal)(State.Price(x.p) * x.l.Count),
                        ProductTypeIsPerKilo = x.p.Price?.UnitType == Lanmerio.Common.Ecom.Products.ProductUnitType.Kilogram_1,
                        Weight = 1,
                        Adult = x.p.IsAdult == true,
                        SelectedModifications = x.l.Modifications,
                        Modifications = x.p.Modifications,
                        ItemId = (int)(x.p.Id ?? 0)
                    }).ToList()
                }
            },
            Payments = new List<OrderPaymentDto> { new() { PaymentMethod = o.Online ? PaymentMethod.Online : PaymentMethod.Offline } },
            IsCancellationPossible = o.Status is 1 or 2 && !o.Paid
        };
    }

    public static void Map(RouteGroupBuilder ecom, State s)
    {
        ecom.MapPost("/checkout/data", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            CheckoutDataRequest request = null;
            var raw = await Wire.Read(r);
            try { request = raw?.Type == Newtonsoft.Json.Linq.JTokenType.String ? JsonConvert.DeserializeObject<CheckoutDataRequest>(raw.ToString()) : raw?.ToObject<CheckoutDataRequest>(); }
            catch (JsonException) { }
            lock (s.Gate)
            {
                var shop = s.Shop(user.ShopId);
                var lines = user.Cart;
                if (lines.Count == 0) return Wire.Json(new CheckoutDto { Errors = "empty_basket", Message = "Корзина пуста" }, 400);
                var sum = Cart.Total(s, lines, shop.MerchantId);
                var method = request?.Recieve?.MethodId is > 0 ? request.Recieve.MethodId : user.DeliveryMethod;
                var delivery = DeliveryPrice(shop, method, sum);
                var count = lines.Count;
                var promo = request?.Recieve?.Promocode;
                // The items at their old prices less each line's discount, as the cart shows them.
                var discounts = Cart.Build(s, lines, shop.MerchantId, method).Items.Where(i => i.Product.Discount?.Value > 0).Select(i => new CheckoutDiscountDto
                    { Id = (int)(i.Product.Id ?? 0), Type = CheckoutDiscountType.Product, Name = i.Product.Name, Change = (decimal)(i.Product.Discount.Value.Value * i.Count) }).ToList();
                return Wire.Json(new CheckoutDto
                {
                    Data = new CheckoutDataDto
                    {
                        UserAddresses = user.Address == null ? Array.Empty<UserAddress>() : new[] { user.Address },
                        ReceiveMethods = shop.ReceiveMethods.Select(m => new CheckoutReceiveMethod
                        {
                            Id = (int)m,
                            MethodId = (int)m,
                            ServiceId = shop.MerchantId,
                            Price = Price(DeliveryPrice(shop, (int)m, sum)),
                            Cost = Price(DeliveryPrice(shop, (int)m, sum)),
                            DeliveryInfo = (int)m is 1 or 4 ? Slots() : null,
                            PickupInfo = (int)m is 2 or 3 ? Slots() : null
                        }).ToArray(),
                        SbermarketErrors = Array.Empty<SbermarketErrorDto>()
                    },
                    Summary = new CheckoutSummary
                    {
                        BasketPrice = Price(sum, count),
                        DeliveryPrice = Price(delivery),
                        Price = Price(sum + delivery, count),
                        AdultItemsPrice = Price(0),
                        NonAdultItemsPrice = Price(sum + discounts.Sum(d => d.Change ?? 0), count),
                        Promocodes = string.IsNullOrEmpty(promo) ? new() : new() { new PromocodeDto { Code = promo, Condition = "Промокод не найден" } },
                        Discounts = discounts
                    },
                    AvailablePayments = new()
                    {
                        ["online"] = new PaymentMethodDto { Sum = sum + delivery, ItemsCount = count, IsActive = true, IsVisible = true },
                        ["offline"] = new PaymentMethodDto { Sum = sum + delivery, ItemsCount = count, IsActive = true, IsVisible = true }
                    }
                });
            }
        });

        ecom.MapGet("/checkout/points", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate)
            {
                var sum = Cart.Total(s, user.Cart, s.Shop(user.ShopId).MerchantId);
                var total = user.CardNumber == null ? 0 : (int)user.Points;
                return Wire.Json(new CheckoutPointsResponseDto { Content = new CheckoutPointsContentResponseDto { Total = total, Available = (int)Math.Min(total, Math.Floor(sum / 2)) } });
            }
        });

        ecom.MapGet("/checkout/segment", (HttpRequest r) =>
            Stores.User(s, r) == null ? Stores.Unauthorized() : Wire.Json(new CheckoutSegmentResponseDto { Content = new CheckoutSegmentResponseContentDto
            {
                ActiveMechanicId = 3,
                InformerActiveTwoMechanicRawText = "<p>Можно применить промокод или списать баллы</p>",
                InformerNoPointsRawText = "<p>На карте пока нет баллов</p>",
                InformerIsAlcoholRawText = "<p>Баллы не списываются за алкоголь и табак</p>",
                InformerComarchNoConnectRawText = "<p>Списание баллов временно недоступно</p>"
            } }));

        ecom.MapPost("/checkout/commit", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var commit = await Wire.Read<CheckoutCommitDto>(r);
            lock (s.Gate)
            {
                var shop = s.Shop(user.ShopId);
                var lines = user.Cart.Where(l => s.Product(l.OfferId) is { } p && Cart.Stock(p, shop.MerchantId) >= l.Count).ToList();
                if (lines.Count == 0) return Wire.Json(new CheckoutCommitResultDto { Error = "empty_basket", Message = "Корзина пуста" }, 400);
                var sum = Cart.Total(s, lines, shop.MerchantId);
                var method = commit?.Receive?.MethodId is > 0 ? commit.Receive.MethodId : user.DeliveryMethod;
                var points = commit?.Receive?.UsedPoints ?? 0;
                if (points < 0 || points > user.Points || points > sum / 2) return Wire.Json(new CheckoutCommitResultDto { Error = "points", Message = "Нельзя списать столько баллов" }, 400);
                var online = !string.Equals(commit?.Payment?.PaymentMethod, "offline", StringComparison.OrdinalIgnoreCase);
                var date = DateTime.TryParse(commit?.Receive?.DeliveryDate ?? commit?.Receive?.PickupDate, out var d) ? d : DateTime.Today.AddDays(1);
                var order = new Order
                {
                    Id = s.NextOrderId++,
                    Date = DateTime.Now,
                    Status = (int)CustomerStatus.InForm,
                    Online = online,
                    ShopId = shop.MerchantId,
                    ReceiveMethod = method,
                    PointsUsed = points,
                    Sum = sum,
                    DeliveryPrice = DeliveryPrice(shop, method, sum),
                    Promocode = commit?.Receive?.Promocode,
                    DeliveryDate = date,
                    DeliveryTime = Slots().Dates.SelectMany(x => x.Times).Where(t => t.Id == (commit?.Receive?.DeliveryDateTime ?? commit?.Receive?.PickupDateTime))
                        .Select(t => $"{t.From}-{t.To}").FirstOrDefault() ?? "10:00-12:00",
                    ReturnUrl = commit?.Payment?.ReturnUrl,
                    Items = lines
                };
                user.Points -= points;
                user.Orders.Insert(0, order);
                user.Cart.RemoveAll(lines.Contains);
                return Wire.Json(new CheckoutCommitResultDto { OrderIds = new[] { order.Id.ToString() }, PaymentUrl = online ? PaymentPage + order.Id : null });
            }
        });

        ecom.MapGet("/checkout/thanks", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate)
            {
                // One id answers one order; several (repeated, or joined by commas) answer a list.
                var ids = r.Query["orderId"].Concat(r.Query["orderId[]"]).SelectMany(x => x.Split(',', StringSplitOptions.RemoveEmptyEntries)).ToList();
                var found = user.Orders.Where(o => ids.Contains(o.Id.ToString())).Select(o => new OrderDetailsDto
                {
                    Order = new OrderDetailsDto.OrderInfoDto { Id = o.Id, Number = o.Id.ToString(), IsAdult = false, Promocode = o.Promocode, Price = o.Sum + o.DeliveryPrice - o.PointsUsed },
                    Shop = s.Shop(o.ShopId),
                    Deliveries = new[]
                    {
                        new OrderDetailsDto.DeliveryDto
                        {
                            MethodId = Stores.Method(o.ReceiveMethod),
                            Date = o.DeliveryDate,
                            Time = o.DeliveryTime,
                            Products = o.Items.Select(l => (l, p: s.Product(l.OfferId))).Where(x => x.p != null)
                                .Select(x => new ProductShort { LanmerioCode = x.p.Id ?? 0, Name = x.p.Title, Price = (decimal)State.Price(x.p), Qty = (decimal)x.l.Count }).ToArray()
                        }
                    },
                    Payments = new[] { new OrderDetailsDto.PaymentDto { Sum = o.Paid ? o.Sum + o.DeliveryPrice - o.PointsUsed : 0 } }
                }).ToList();
                if (found.Count == 0) return Wire.Json(new { error = 404, message = "order not found" }, 404);
                return ids.Count > 1 ? Wire.Json(found) : Wire.Json(found[0]);
            }
        });

        ecom.MapGet("/lk/orders", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var page = Math.Max(1, Wire.QueryInt(r, "page", 1));
            var perPage = Wire.QueryInt(r, "perPage", 10);
            lock (s.Gate)
            {
                return Wire.Json(new OrdersDto
                {
                    Range = user.Orders.Count,
                    Orders = user.Orders.OrderByDescending(o => o.Date).Skip((page - 1) * perPage).Take(perPage).Select(o => ToDto(s, user, o)).ToList()
                });
            }
        });

        ecom.MapGet("/lk/orders/{orderId}", (HttpRequest r, string orderId) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate)
            {
                var o = user.Orders.FirstOrDefault(x => x.Id.ToString() == orderId);
                return o == null ? Wire.Json(new { error = 404, message = "order not found" }, 404) : Wire.Json(new OrderApiDto { Order = ToDto(s, user, o) });
            }
        });

        ecom.MapPost("/lk/orders/{orderId}/repeat", (HttpRequest r, int orderId) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate)
            {
                var o = user.Orders.FirstOrDefault(x => x.Id == orderId);
                if (o == null) return Wire.Json(new { error = 404, message = "order not found" }, 404);
                foreach (var l in o.Items)
                {
                    var copy = new CartLine { OfferId = l.OfferId, Count = l.Count, Modifications = l.Modifications };
                    var existing = user.Cart.FirstOrDefault(x => x.Key == copy.Key);
                    if (existing != null) existing.Count += l.Count; else user.Cart.Add(copy);
                }
                return Wire.Json(new { success = true });
            }
        });

        ecom.MapPut("/lk/orders/{orderId}", async (HttpRequest r, int orderId) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var request = await Wire.Read<UpdateCartRequest>(r);
            lock (s.Gate)
            {
                var o = user.Orders.FirstOrDefault(x => x.Id == orderId);
                if (o == null) return Wire.Json(new { error = 404, message = "order not found" }, 404);
                o.Arrived = request?.Arrived == 1;
                return Wire.Json(new { success = true });
            }
        });

        ecom.MapGet("/cancellation-reasons", () =>
        {
            lock (s.Gate) return Wire.Json(new PossibleOrderCancellationReasonsDto { Reasons = s.Seed.CancellationReasons.Select(x => x.ToObject<CancellationReasonDto>()).ToList() });
        });

        ecom.MapPost("/lk/orders/{orderId}/cancel", async (HttpRequest r, int orderId) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var request = await Wire.Read<OrderCancellationRequestDto>(r);
            lock (s.Gate)
            {
                var o = user.Orders.FirstOrDefault(x => x.Id == orderId);
                if (o == null) return Wire.Json(new { error = 404, message = "order not found" }, 404);
                if (o.Status is not (1 or 2) || o.Paid) return Wire.Json(new { error = 409, message = "Заказ нельзя отменить" }, 409);
                var reason = s.Seed.CancellationReasons.Select(x => x.ToObject<CancellationReasonDto>()).FirstOrDefault(x => x.Id == request?.Id);
                o.Status = (int)CustomerStatus.Canceled;
                user.Points += o.PointsUsed;
                return Wire.Json(new OrderCancellationResponseDto { OrderId = o.Id, CancellationReason = reason?.Reason ?? request?.Comment, NewStatus = "canceled", GotRefund = o.Paid });
            }
        });

        // The billing service's payment page: the order's sum and, while unpaid, a link that pays it and
        // returns to the commit's return URL (else to the app's).
        ecom.MapGet("/payment/{orderId}", (int orderId) =>
        {
            lock (s.Gate)
            {
                var o = s.Accounts.Values.SelectMany(a => a.Orders).FirstOrDefault(o => o.Id == orderId);
                if (o == null) return Wire.Json(new { error = 404, message = "order not found" }, 404);
                var pay = o.Paid ? "<p>Оплачен.</p>" : $"<p>К оплате {o.Sum + o.DeliveryPrice - o.PointsUsed:0.00} ₽</p><a href=\"/ecom/payment/{orderId}/pay\">Оплатить</a>";
                return Results.Content($"<html><body><h1>Заказ {orderId}</h1>{pay}</body></html>", "text/html; charset=utf-8");
            }
        });

        ecom.MapGet("/payment/{orderId}/pay", (int orderId) =>
        {
            lock (s.Gate)
            {
                var o = s.Accounts.Values.SelectMany(a => a.Orders).FirstOrDefault(o => o.Id == orderId);
                if (o == null || o.Status == (int)CustomerStatus.Canceled) return Wire.Json(new { error = 409, message = "Заказ нельзя оплатить" }, 409);
                o.Paid = true;
                return Results.Redirect((o.ReturnUrl ?? ReturnPage).Replace("{orderId}", orderId.ToString()));
            }
        });
    }
}
