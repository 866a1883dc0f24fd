/*
 * Reports the signed-in user's profile and e-commerce events (screen views, product cards and
 * details, cart changes, checkout and purchase) to AppMetrica through the static YandexMetrica
 * API, with all amounts in RUB. Each Report method first builds an ECommerceScreen from the screen
 * name, the optional store number and the search query. The methods that carry products turn the
 * domain product or offer into an ECommerceProduct and wrap it in a referrer or cart item where
 * the event needs one. Checkout and purchase collect one cart item per offer into an
 * ECommerceOrder. InitMetrica reads the profile from the injected user context each time it is
 * called.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Com.Yandex.Metrica;
using Com.Yandex.Metrica.Ecommerce;
using Com.Yandex.Metrica.Profile;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Attribute = Com.Yandex.Metrica.Profile.Attribute;

namespace Lanmerio.Android.AppAnalytics.Appmetrica;

public class MetricaAndroidSdk : IMetricaPlatformSdk
{
    /// <summary>
    /// Source of the current profile, read again on every InitMetrica call rather than cached.
    /// </summary>
    private readonly IUserContext _userContext;

    public MetricaAndroidSdk(IUserContext userContext)
    {
        _userContext = userContext;
    }

    /// <summary>
    /// Sends the current profile as an AppMetrica user profile and sets the profile ID from the
    /// account id.
    /// </summary>
    public void InitMetrica()
    {
        var profile = _userContext.Profile;
        // The Name attribute takes LoyaltyId first, then FullName, and falls back to an empty
        // string.
        var fullName = profile?.LoyaltyId ?? profile?.FullName ?? string.Empty;
        // Without a profile only the empty profile ID is sent.
        if (profile == null)
        {
            Com.Yandex.Metrica.YandexMetrica.SetUserProfileID("");
            return;
        }

        // An unlisted gender value takes the default arm and throws ArgumentOutOfRangeException.
        var gender = profile?.Gender switch
        {
            Gender.Female => GenderAttribute.Gender.Female,
            Gender.Male => GenderAttribute.Gender.Male,
            Gender.Other => GenderAttribute.Gender.Other,
            _ => throw new ArgumentOutOfRangeException()
        };

        if (gender == null)
        {
            throw new InvalidOperationException("dead code");
        }

        // The birth date is optional; it is reported only when one has been filled in.
        var birthDate = profile.Birthday.GetValueOrDefault();
        // With no birthday, the default DateTime gives day 1, month 1 and year 1. An attribute is
        // still built from these values but is then left out below.
        var day = birthDate.Day;
        var month = birthDate.Month;
        var year = birthDate.Year;

        // These two flags are sent as the custom booleans FLAG_EMPLOYEE and FLAG_SOCIAL.
        var hasLanmerioDiscount = profile.IsLanmerioEmployee;
        var hasSocialStatus = profile.IsConfirmedSocialStatus;

        var birthDateAttr = Attribute.BirthDate().WithBirthDate(year, month, day);
        if (birthDateAttr == null)
        {
            throw new InvalidOperationException("dead code");
        }

        var builder = UserProfile.NewBuilder()
            .Apply(Attribute.Name().WithValue(fullName))
            ?.Apply(Attribute.Gender().WithValue(gender));
        if (profile.Birthday.HasValue)
            builder = builder?.Apply(birthDateAttr);
        // Notifications are reported as disabled for every profile.
        UserProfile userProfile = builder
            ?.Apply(Attribute.NotificationsEnabled().WithValue(false))
            ?.Apply(Attribute.CustomBoolean("FLAG_EMPLOYEE").WithValue(hasLanmerioDiscount))
            ?.Apply(Attribute.CustomBoolean("FLAG_SOCIAL").WithValue(hasSocialStatus))
            ?.Build()
            ?? throw new InvalidOperationException("dead code");

        // The profile ID comes from MagentoAccountId, whereas the Name attribute comes from
        // LoyaltyId or FullName.
        Com.Yandex.Metrica.YandexMetrica.SetUserProfileID(_userContext.Profile?.MagentoAccountId.ToString() ?? "");
        Com.Yandex.Metrica.YandexMetrica.ReportUserProfile(userProfile);
    }
    
    /// <summary>
    /// Screen-view event with no product; the store number and the search query are added to the
    /// screen only when they are given.
    /// </summary>
    public void ReportShowScreen(string screenName, string? storeAfilNumber = null, string? searchQuery = null)
    {
        var screen = CreateECommerceScreen(screenName, storeAfilNumber, searchQuery);
        Com.Yandex.Metrica.YandexMetrica.ReportECommerce(Com.Yandex.Metrica.Ecommerce.ECommerceEvent.ShowScreenEvent(screen));
    }

    /// <summary>
    /// In a product-card impression the screen is attached directly, with no referrer.
    /// </summary>
    public void ReportProductCardEvent(Product product, string screenName, string? storeAfilNumber = null, string? searchQuery = null)
    {
        var screen = CreateECommerceScreen(screenName, storeAfilNumber, searchQuery);

        var productNew = CreateECommerceProduct(product);

        Com.Yandex.Metrica.YandexMetrica.ReportECommerce(ECommerceEvent.ShowProductCardEvent(productNew, screen));
    }

    /// <summary>
    /// Product details take a referrer that wraps the screen, not the screen itself.
    /// </summary>
    public void ReportProductDetails(Product product, string screenName, string? storeAfilNumber = null, string? searchQuery = null)
    {
        var screen = CreateECommerceScreen(screenName, storeAfilNumber, searchQuery);
        var prod = CreateECommerceProduct(product);
        var referrer = CreateReferrer(screen);

        Com.Yandex.Metrica.YandexMetrica.ReportECommerce(ECommerceEvent.ShowProductDetailsEvent(prod, referrer));
    }

    /// <summary>
    /// diff is the quantity added. The cart item's price is the actual price times diff, so a price
    /// of 150 with a diff of 2 gives 300 RUB.
    /// </summary>
    public void ReportAddCartItem(ProductOffer product, double diff, string screenName, string? storeAfilNumber = null, string? searchQuery = null)
    {
        var screen = CreateECommerceScreen(screenName, storeAfilNumber, searchQuery);
        var prod = CreateECommerceProduct(product);
        var referrer = CreateReferrer(screen);
        Com.Yandex.Metrica.YandexMetrica.ReportECommerce(ECommerceEvent.AddCartItemEvent(CreateCartItem(prod, referrer, diff)));
    }

    /// <summary>
    /// Same shape as the add event, with diff passed as the removed quantity.
    /// </summary>
    public void ReportRemoveCartItem(ProductOffer product, double diff, string screenName, string? storeAfilNumber = null, string? searchQuery = null)
    {
        var screen = CreateECommerceScreen(screenName, storeAfilNumber, searchQuery);
        var prod = CreateECommerceProduct(product);
        var referrer = CreateReferrer(screen);
        Com.Yandex.Metrica.YandexMetrica.ReportECommerce(ECommerceEvent.RemoveCartItemEvent(CreateCartItem(prod, referrer, diff)));
    }

    /// <summary>
    /// Builds one cart item per offer, using the offer's Qty as its quantity; an empty list yields
    /// an order with no items. The store number goes onto both the screen payload and the order
    /// payload.
    /// </summary>
    public void ReportBeginCheckout(string orderNumber, IReadOnlyList<ProductOffer> products, string screenName, string storeAfilNumber, string receiveMethodId)
    {
        var screen = CreateECommerceScreen(screenName, storeAfilNumber, null);

        var itemList = new List<ECommerceCartItem>();

        foreach (var item in products)
        {
            var product = CreateECommerceProduct(item);
            // Each item gets its own referrer, and all of them point at the same screen.
            var referrer = CreateReferrer(screen);
            var cartItem = CreateCartItem(product, referrer, item.Qty);
            itemList.Add(cartItem);
        }

        Com.Yandex.Metrica.YandexMetrica.ReportECommerce(ECommerceEvent.BeginCheckoutEvent(CreateOrder(orderNumber, itemList, storeAfilNumber, receiveMethodId)));
    }

    /// <summary>
    /// Items are built the same way as for checkout; the coupon enters the order payload only when
    /// it is not null.
    /// </summary>
    public void ReportPurchase(string orderNumber, IReadOnlyList<ProductOffer> products, string screenName, string storeAfilNumber, string receiveMethodId, string? coupon = null)
    {
        var screen = CreateECommerceScreen(screenName, storeAfilNumber, null);

        var itemList = new List<ECommerceCartItem>();

        foreach (var item in products)
        {
            var product = CreateECommerceProduct(item);
            var referrer = CreateReferrer(screen);
            var cartItem = CreateCartItem(product, referrer, item.Qty);
            itemList.Add(cartItem);
        }
        Com.Yandex.Metrica.YandexMetrica.ReportECommerce(ECommerceEvent.PurchaseEvent(CreateOrder(orderNumber, itemList, storeAfilNumber, receiveMethodId, coupon)));
    }
    
    
    
    /// <summary>
    /// Maps a catalogue Product: the id is empty when GimaId is null, the category path comes from
    /// the shared helper, and a missing current or old price becomes 0.
    /// </summary>
    private ECommerceProduct CreateECommerceProduct(Product product)
    {
        var prod = new ECommerceProduct(product.GimaId ?? string.Empty);
        prod.SetName(product.Title);
        var categories = IMetricaPlatformSdk.GetCategoryPath(product);
        prod.SetCategoriesPath(categories);

        prod.SetActualPrice(new ECommercePrice(new ECommerceAmount(product.Price?.Value ?? 0, "RUB")));
        prod.SetOriginalPrice(new ECommercePrice(new ECommerceAmount(product.OldPrice?.Value ?? 0, "RUB")));

        // ispromo is "promo" or "non" depending on IsSaleActive, and iscashback is "cash" or "non"
        // depending on whether Cashback is set.
        prod.SetPayload(new Dictionary<string, string>
        {
            { "ispromo", product.IsSaleActive ? "promo" : "non" },
            { "iscashback", product.Cashback != null ? "cash" : "non" },
        });

        return prod;
    }

    /// <summary>
    /// Only non-null arguments are set on the screen, so a null store number leaves it with no
    /// payload.
    /// </summary>
    private ECommerceScreen CreateECommerceScreen(string screenName, string? storeAfilNumber = null, string? searchQuery = null)
    {
        var screen = new ECommerceScreen();
        screen.SetName(screenName);
        if (searchQuery != null)
        {
            screen.SetSearchQuery(searchQuery);
        }
        if (storeAfilNumber != null)
        {
            screen.SetPayload(new Dictionary<string, string> { { "afil", storeAfilNumber } });
        }

        return screen;
    }

    /// <summary>
    /// Same mapping for a cart offer: Price is used as it is, and a missing OldPrice becomes its
    /// type's default.
    /// </summary>
    private ECommerceProduct CreateECommerceProduct(ProductOffer product)
    {
        var prod = new ECommerceProduct(product.GimaId ?? string.Empty);
        prod.SetName(product.Name);

        var categories = IMetricaPlatformSdk.GetCategoryPath(product);
        prod.SetCategoriesPath(categories);

        prod.SetActualPrice(new ECommercePrice(new ECommerceAmount(product.Price, "RUB")));
        prod.SetOriginalPrice(new ECommercePrice(new ECommerceAmount(product.OldPrice ?? default, "RUB")));
        prod.SetPayload(new Dictionary<string, string>
        {
            { "ispromo", product.IsSaleActive ? "promo" : "non" },
            { "iscashback", product.Cashback != null ? "cash" : "non" },
        });

        return prod;
    }

    private ECommerceReferrer CreateReferrer(ECommerceScreen screen)
    {
        return new ECommerceReferrer().SetScreen(screen);
    }

    /// <summary>
    /// If the product has no actual price, a null amount is passed on. qty is also used as the cart
    /// item's quantity.
    /// </summary>
    private ECommerceCartItem CreateCartItem(ECommerceProduct product, ECommerceReferrer referrer, double qty)
    {
        // The cart item's price is the unit actual price already on the product multiplied by qty.
        return new ECommerceCartItem(product, new ECommercePrice(new ECommerceAmount(product.ActualPrice?.Fiat.Amount?.Multiply(new Java.Math.BigDecimal(qty)), "RUB")), qty)
            .SetReferrer(referrer);
    }

    /// <summary>
    /// The payload always carries afil and receiveMethodId. A null coupon leaves only those two
    /// keys.
    /// </summary>
    private ECommerceOrder CreateOrder(string orderNumber, List<ECommerceCartItem> cartItems, string storeAfilNumber, string receiveMethodId, string? coupon = null)
    {
        var order = new ECommerceOrder(orderNumber, cartItems);
        var payload = new Dictionary<string, string>
        {
            { "afil", storeAfilNumber },
            { "receiveMethodId", receiveMethodId }
        };

        if (coupon != null)
        {
            payload.Add("coupon", coupon);
        }

        order.SetPayload(payload);
        return order;
    }
}
