// Stand-in for the app's backend servers: the in-memory state, seeded from seed.json beside the
// program, kept after each request in the data folder (backend-state.json) and read back from it at
// the next start. One lock guards it all; requests are few.
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.AdminTool.Onboardings.DTO;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.Common.Tooltips;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProductDto = Lanmerio.Common.Ecom.DTO.ProductDto;

namespace Lanmerio.Backend;

public class Seed
{
    public AccountSeed Account { get; set; }
    public AppConfigDto AppConfig { get; set; }
    public InformersDto Informers { get; set; }
    public SectionVisibleDto SectionVisible { get; set; }
    public List<ExtraPromotionDto> ExtraPromotions { get; set; } = new();
    public List<PromotionDto> Promotions { get; set; } = new();
    public List<OnboardingDTO> Onboardings { get; set; } = new();
    public List<TooltipDto> Prompts { get; set; } = new();
    public List<RegionDto> Regions { get; set; } = new();
    public List<ShopDto> Shops { get; set; } = new();
    public List<CategoryDto> Categories { get; set; } = new();
    public List<ProductDto> Products { get; set; } = new();
    /// <summary>Product reviews in their wire form, each with the product's "gima_id".</summary>
    public List<JObject> Reviews { get; set; } = new();
    public List<JObject> CancellationReasons { get; set; } = new();
    public List<Lanmerio.Common.DynamicFeedback.Responses.FeedbackCategoryDto> FeedbackCategories { get; set; } = new();
}

public class AccountSeed
{
    public string Phone { get; set; }
    public string Password { get; set; }
    public ProfileDto Profile { get; set; }
    public string CardNumber { get; set; }
    public decimal Points { get; set; }
    /// <summary>The Lanmerio Pay (cashback wallet) balance in roubles.</summary>
    public decimal Cashback { get; set; }
    public int ShopId { get; set; }
    /// <summary>Kept in their wire form: the DTO's own "type" converter only reads.</summary>
    public List<JObject> Purchases { get; set; } = new();
    public List<OrderSeed> Orders { get; set; } = new();
    /// <summary>The cars of the account (the car pickup order's among them).</summary>
    public List<CarDto> Cars { get; set; } = new();
}

public class OrderSeed
{
    public int Id { get; set; }
    public DateTime Date { get; set; }
    /// <summary>Status for the customer: 1 new ... 6 completed, 7 cancelled (CustomerStatus).</summary>
    public int Status { get; set; }
    /// <summary>Paid online (the default), or paid at the store (online false); an online order may be left unpaid.</summary>
    public bool Online { get; set; } = true;
    public bool Paid { get; set; } = true;
    /// <summary>The shop (default: the account's) and receive method (1 delivery, 2 pickup, the default, 3 car pickup).</summary>
    public int? ShopId { get; set; }
    public int ReceiveMethod { get; set; } = 2;
    public List<CartLine> Items { get; set; } = new();
}

/// <summary>One cart line: an offer (product id) with its selected modifications and count.</summary>
public class CartLine
{
    public long OfferId { get; set; }
    public double Count { get; set; }
    public string Comment { get; set; }
    public List<SelectedModificationDto> Modifications { get; set; } = new();

    public string Key => OfferId + "|" + string.Join(";", (Modifications ?? new()).OrderBy(m => m.Code).Select(m => m.Code + "=" + m.Value));
}

public class Order
{
    public int Id { get; set; }
    public DateTime Date { get; set; }
    public int Status { get; set; } = 1;
    public bool Paid { get; set; }
    public bool Online { get; set; }
    public int ShopId { get; set; }
    public int ReceiveMethod { get; set; }
    public int PointsUsed { get; set; }
    public decimal Sum { get; set; }
    public decimal DeliveryPrice { get; set; }
    public string Promocode { get; set; }
    public DateTime DeliveryDate { get; set; }
    public string DeliveryTime { get; set; }
    /// <summary>Where the payment page returns once paid (the commit's, with "{orderId}" in it).</summary>
    public string ReturnUrl { get; set; }
    public bool Arrived { get; set; }
    public List<CartLine> Items { get; set; } = new();
}

public class Account
{
    public string Phone { get; set; }
    /// <summary>For sign-in by e-mail (the profile's mail) and password.</summary>
    public string Password { get; set; }
    public ProfileDto Profile { get; set; }
    public string CardNumber { get; set; }
    public bool CardBlocked { get; set; }
    /// <summary>Set by a test: the card is closed by fraud; sign-in is refused (blocked account).</summary>
    public bool CardFraud { get; set; }
    public bool Blocked { get; set; }
    public decimal Points { get; set; }
    public decimal Cashback { get; set; }
    public int? ShopId { get; set; }
    public int DeliveryMethod { get; set; }
    public Lanmerio.Common.Ecom.DTO.UserAddress Address { get; set; }
    public List<CartLine> Cart { get; } = new();
    public List<string> Favorites { get; } = new();
    public List<string> WaitList { get; } = new();
    public List<CarDto> Cars { get; } = new();
    /// <summary>Saved bank cards (the processing service's tokens).</summary>
    public List<Lanmerio.Common.Profile.UserCards.DTO.CardDto> BankCards { get; } = new();
    public List<Order> Orders { get; } = new();
    public List<JObject> Purchases { get; set; } = new();
}

/// <summary>An issued token: its level (10 anonymous, 20 service, 80 user) and, for 80, whose.</summary>
public record Session(int Level, string Phone);

public class State
{
    [JsonIgnore] public readonly object Gate = new();
    [JsonIgnore] public Seed Seed { get; }
    /// <summary>Where the state is kept between starts (in the data folder), or null: in memory only.</summary>
    [JsonIgnore] public string SavedPath { get; }
    public Dictionary<string, Account> Accounts { get; } = new();
    public Dictionary<string, Session> Tokens { get; } = new();
    public HashSet<string> UdidKeys { get; } = new();
    public Dictionary<string, string> Pins { get; } = new();
    public List<JObject> Reviews { get; } = new();
    public List<JObject> ChatMessages { get; } = new();
    public List<JObject> FeedbackCases { get; } = new();
    /// <summary>The shops as written in seed.json, with the fields the shop DTO may not carry (region_id, lat, lon).</summary>
    [JsonIgnore] public List<JObject> SeedShops { get; }
    public int NextOrderId { get; set; } = 100001;
    /// <summary>Set by a test: the admin tool refuses app-config with 403, as it does behind a VPN.</summary>
    public bool VpnSeen { get; set; }
    /// <summary>Set by a test: the admin tool refuses the app's version ("update_required").</summary>
    public bool UpdateRequired { get; set; }

    public State(string seedPath, string dataDir = null)
    {
        var text = File.ReadAllText(seedPath);
        Seed = JsonConvert.DeserializeObject<Seed>(text, Wire.Settings);
        SeedShops = JObject.Parse(text)["shops"].Children<JObject>().ToList();
        // A product's discount (per unit) is what its old price exceeds its price by, as the app subtracts it.
        foreach (var p in Seed.Products.Where(p => p.Discount == null && p.OldPrice?.Value > Price(p)))
            p.Discount = new DiscountDto { Value = Math.Round(p.OldPrice.Value.Value - Price(p), 2), ValueInPercent = (int)Math.Round(100 * (1 - Price(p) / p.OldPrice.Value.Value)), EndDate = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd") };
        SavedPath = string.IsNullOrEmpty(dataDir) ? null : Path.Combine(dataDir, "backend-state.json");
        if (File.Exists(SavedPath))
        {
            JsonConvert.PopulateObject(File.ReadAllText(SavedPath), this, Wire.Settings);
            return;
        }
        var a = Seed.Account;
        // Each operation must read as the app reads it.
        a.Purchases.ForEach(p => p.ToObject<LoyaltyProgramPurchaseDto>());
        var account = new Account
        {
            Phone = Digits(a.Phone),
            Password = a.Password,
            Profile = a.Profile,
            CardNumber = a.CardNumber,
            Points = a.Points,
            Cashback = a.Cashback,
            ShopId = a.ShopId,
            DeliveryMethod = 2,
            Purchases = a.Purchases
        };
        foreach (var o in a.Orders)
        {
            var sum = o.Items.Sum(l => (decimal)(Price(Seed.Products.FirstOrDefault(p => p.Id == l.OfferId)) * l.Count));
            var shop = Shop(o.ShopId ?? a.ShopId);
            account.Orders.Add(new Order { Id = o.Id, Date = o.Date, Status = o.Status, Paid = o.Paid && o.Online, Online = o.Online, ShopId = shop.MerchantId, ReceiveMethod = o.ReceiveMethod, Items = o.Items, Sum = sum, DeliveryPrice = Orders.DeliveryPrice(shop, o.ReceiveMethod, sum), DeliveryDate = o.Date.Date.AddDays(1), DeliveryTime = "10:00-12:00" });
        }
        account.Cars.AddRange(a.Cars);
        Accounts[account.Phone] = account;
        Reviews.AddRange(Seed.Reviews);
        NextOrderId = Math.Max(NextOrderId, account.Orders.Select(o => o.Id + 1).DefaultIfEmpty(0).Max());
    }

    /// <summary>Keeps the state in the data folder, for the next start.</summary>
    public void Save()
    {
        if (SavedPath == null) return;
        Directory.CreateDirectory(Path.GetDirectoryName(SavedPath));
        File.WriteAllText(SavedPath + ".new", JsonConvert.SerializeObject(this, Wire.Settings));
        File.Move(SavedPath + ".new", SavedPath, true);
    }

    /// <summary>The account of a phone; a phone not known yet gets a new, empty account.</summary>
    public Account AccountFor(string phone)
    {
        if (!Accounts.TryGetValue(phone, out var account))
        {
            var id = Random.Shared.Next(1000000, 9999999);
            account = Accounts[phone] = new Account
            {
                Phone = phone,
                Profile = new ProfileDto { TelNumForReg = phone, PhoneConfirmation = true, ClientAccountId = id.ToString(), MagentoAccountId = id }
            };
        }
        return account;
    }

    public static string Digits(string phone) => new string((phone ?? "").Where(char.IsDigit).ToArray());

    public string Issue(int level, string phone = null)
    {
        var token = $"t{level}-{Guid.NewGuid():N}";
        Tokens[token] = new Session(level, phone);
        return token;
    }

    /// <summary>The account of a level-80 token, or null when the token is unknown.</summary>
    public Account AccountOf(string token)
    {
        if (token == null) return null;
        if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) token = token.Substring(7);
        return Tokens.TryGetValue(token, out var s) && s.Level == 80 && s.Phone != null && Accounts.TryGetValue(s.Phone, out var a) ? a : null;
    }

    public ProductDto Product(long offerId) => Seed.Products.FirstOrDefault(p => p.Id == offerId);

    public ProductDto ProductByCode(string code) =>
        Seed.Products.FirstOrDefault(p => p.Code == code || p.ProductId == code || p.GimaId == code || p.Id?.ToString() == code);

    public ShopDto Shop(int? id) => Seed.Shops.FirstOrDefault(s => s.MerchantId == id) ?? Seed.Shops.FirstOrDefault(s => s.Default) ?? Seed.Shops.First();

    public static double Price(ProductDto p) => p?.Price?.Value ?? 0;
}
