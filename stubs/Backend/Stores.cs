// Stand-in for the app's e-commerce store endpoints (regions, shops, the user's current shop,
// receive methods, delivery address).
using Lanmerio.Common.Addresses.DTO;
using Lanmerio.Common.Ecom.Address.DTO;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using Microsoft.AspNetCore.Http;

namespace Lanmerio.Backend;

public static class Stores
{
    /// <summary>The account of the level-80 token in X-Token-CMD, as the e-commerce server takes it.</summary>
    public static Account User(State s, HttpRequest r) => Auth.User(s, r, "X-Token-CMD");

    public static IResult Unauthorized() => Wire.Json(new { error = 401, message = "token is unknown or expired" }, 401);

    /// <summary>delivery_method codes: 1 delivery, 2 pickup, 3 car pickup, 4 express.</summary>
    public static ReceivingMethod Method(int code) => code switch
    {
        1 => ReceivingMethod.Delivery,
        2 => ReceivingMethod.Pickup,
        3 => ReceivingMethod.CarPickup,
        4 => ReceivingMethod.ExpressDelivery,
        _ => ReceivingMethod.RegionDefault
    };

    public static void Map(RouteGroupBuilder ecom, State s)
    {
        ecom.MapGet("/regions", () => { lock (s.Gate) return Wire.Json(new RegionsResponse { Regions = s.Seed.Regions }); });

        ecom.MapGet("/shops", () => { lock (s.Gate) return Wire.Json(new ShopsResponse { Shops = s.Seed.Shops }); });

        // The delivery shops, the nearest to the address first.
        ecom.MapGet("/shops/for-address", (HttpRequest r) =>
        {
            var (lat, lon) = (Coordinate(r, "lat"), Coordinate(r, "lon"));
            lock (s.Gate) return Wire.Json(new ShopsResponse { Shops = s.Seed.Shops.Where(x => x.ReceiveMethods.Contains(ReceiveMethod.Delivery))
                .OrderBy(x => Distance(s.SeedShops.First(j => (int)j["merchant_id"] == x.MerchantId), lat, lon)).ToList() });
        });

        ecom.MapGet("/shops/current", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return Unauthorized();
            lock (s.Gate)
            {
                return Wire.Json(new CurrentShopResponse
                {
                    CurrentReceiveMethod = Method(user.DeliveryMethod),
                    Current = user.ShopId == null ? null : s.Shop(user.ShopId),
                    Default = s.Shop(null)
                });
            }
        });

        ecom.MapPut("/shops/current", async (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return Unauthorized();
            var request = await Wire.Read<SetShopRequest>(r);
            lock (s.Gate)
            {
                if (s.Seed.Shops.All(x => x.MerchantId != request.ShopId)) return Wire.Json(new { error = 404, message = "no such shop" }, 404);
                // The cart changes when a line is not on sale in the new shop (no stock there).
                var changed = request.ShopId != user.ShopId && user.Cart.Any(l => s.Product(l.OfferId)?.Stock?.Shops?.Any(x => x.Id == request.ShopId && x.Qty > 0) == false);
                if (request.Simulate != true)
                {
                    user.ShopId = request.ShopId;
                    user.DeliveryMethod = request.DeliveryMethod;
                }
                return Wire.Json(new SetShopResponse { BasketChanged = changed });
            }
        });

        ecom.MapPost("/customers/receive-methods", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return Unauthorized();
            lock (s.Gate)
            {
                var shop = s.Shop(user.ShopId);
                return Wire.Json(new ReceiveMethodsResponseDTO
                {
                    Data = new ReceiveMethodsResponseDataDTO
                    {
                        IsReceiveMethodSet = user.ShopId != null,
                        Store = new ReceiveMethodsResponseShopDTO { Name = shop.Name },
                        ReceiveMethods = shop.ReceiveMethods.Select(m => new ReceiveMethodsResponseReceiveMethodDTO
                        {
                            ReceiveMethod = Method((int)m),
                            IsSelectedMethod = (int)m == user.DeliveryMethod,
                            DeliveryInfo = new ReceiveMethodsResponseDeliveryInfoDTO
                            {
                                Price = m == ReceiveMethod.Delivery ? shop.Delivery?.CostMin ?? 0 : 0,
                                Address = m == ReceiveMethod.Delivery ? user.Address?.AddressString ?? "" : shop.AddressString ?? "",
                                Time = "сегодня"
                            }
                        }).ToList(),
                        Confines = new ReceiveMethodsResponseConfinesDTO { MinCost = shop.Delivery?.CostMin ?? 0, MinAdultCost = shop.Delivery?.CostMinAdult ?? 0 }
                    }
                });
            }
        });

        ecom.MapGet("/lk/address", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return Unauthorized();
            lock (s.Gate) return Wire.Json(new AddressesResponse { Addresses = user.Address == null ? new() : new() { user.Address } });
        });

        ecom.MapPut("/lk/address", async (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return Unauthorized();
            var request = await Wire.Read<SetAddressRequest>(r);
            lock (s.Gate) user.Address = request?.Address;
            return Wire.Json(new SetAddressResponse());
        });
    
        ecom.MapGet("/lk/cars", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return Unauthorized();
            lock (s.Gate) return Wire.Json(new CarsResponse { Cars = user.Cars.ToList() });
        });

        ecom.MapPut("/lk/cars", async (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return Unauthorized();
            var request = await Wire.Read<SetCarsRequest>(r);
            lock (s.Gate)
            {
                user.Cars.Clear();
                var next = 1;
                foreach (var car in request?.Cars ?? new())
                {
                    car.Id ??= next;
                    next = Math.Max(next, car.Id.Value) + 1;
                    user.Cars.Add(car);
                }
                return Wire.Json(new CarsResponse { Cars = user.Cars.ToList() });
            }
        });

        // Address suggestions: addresses on the streets of the stores' cities that contain the query.
        ecom.MapPost("/address/suggest", async (HttpRequest r) =>
        {
            var request = await Wire.Read<SuggestRequest>(r);
            var query = (request?.Query ?? "").Trim();
            lock (s.Gate)
            {
                var found = s.SeedShops.Select(Address).Where(a => query.Length > 0 && a.AddressString.Contains(query, StringComparison.OrdinalIgnoreCase))
                    .Take(request?.Count > 0 ? request.Count : 10).ToList();
                return Wire.Json(new SuggestResponse { Suggestions = found });
            }
        });

        ecom.MapGet("/address/geolocate", (HttpRequest r) =>
        {
            var (lat, lon) = (Coordinate(r, "lat"), Coordinate(r, "lon"));
            lock (s.Gate)
            {
                var nearest = s.SeedShops.OrderBy(x => Distance(x, lat, lon)).Take(1).Select(Address).ToList();
                return Wire.Json(new SuggestResponse { Suggestions = nearest });
            }
        });
    }

    private static double Coordinate(HttpRequest r, string name) =>
        double.TryParse(Wire.Query(r, name), System.Globalization.CultureInfo.InvariantCulture, out var x) ? x : 0;

    /// <summary>How far a seed shop is from a point (squared degrees: enough to order shops by).</summary>
    private static double Distance(Newtonsoft.Json.Linq.JObject shop, double lat, double lon) =>
        Math.Pow(((double?)shop["lat"] ?? 0) - lat, 2) + Math.Pow(((double?)shop["lon"] ?? 0) - lon, 2);

    /// <summary>The address of a seed shop as an address suggestion.</summary>
    private static UserAddress Address(Newtonsoft.Json.Linq.JObject shop)
    {
        var text = (string)shop["address_string"] ?? "";
        var parts = text.Split(',', StringSplitOptions.TrimEntries);
        return new UserAddress
        {
            AddressString = text,
            CountryCode = "RU",
            City = parts.ElementAtOrDefault(0),
            Street = parts.ElementAtOrDefault(1),
            House = parts.ElementAtOrDefault(2),
            GeoLat = ((double?)shop["lat"])?.ToString(System.Globalization.CultureInfo.InvariantCulture),
            GeoLon = ((double?)shop["lon"])?.ToString(System.Globalization.CultureInfo.InvariantCulture)
        };
    }
}
