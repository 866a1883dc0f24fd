/*
 * Turns shopping, promotion, checkout, purchase, screen and popup actions into named event
 * payloads and passes each one to the abstract TrackEvent. Screen names are the exception and go
 * to TrackScreen in the base class. Cart events take per-offer fields from OfferToDictionary and
 * add the current cart total and a fixed currency. Product views build the same item fields from a
 * Product instead. The injected cart and store context are read at the moment each event fires.
 * Purchases are reported once per order, except that a pair made of one adult and one non-adult
 * order is merged into a single event.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Enums;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.NewYearGame;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Analytics.Firebase;

public abstract class CoreFirebaseAnalytics : BaseAnalyticService,
    IFirebaseAnalytics
{
    /// <summary>
    /// Total is read each time a cart or checkout event fires, so the value sent depends on whether
    /// the caller changed the cart before or after calling the tracking method.
    /// </summary>
    private readonly Cart _cart;
    /// <summary>
    /// Supplies the active store id that promotion events send as location_id.
    /// </summary>
    private readonly IEcomContext _ecomContext;

    /// <summary>
    /// Subclasses implement this to deliver each event name and its parameter dictionary.
    /// </summary>
    protected abstract void TrackEvent(string eventName,
        IDictionary<string, object> parameters);

    protected CoreFirebaseAnalytics(IUserContext userContext,
        Cart cart,
        IEcomContext ecomContext) : base(userContext)
    {
        _cart = cart;
        _ecomContext = ecomContext;
    }

    /// <summary>
    /// The quantity key keeps the offer's own Qty set by OfferToDictionary.
    /// </summary>
    public void AddToCart(ProductOffer offer)
    {
        var dictionary = OfferToDictionary(offer);
        dictionary.Add("currency", "RUB");
        dictionary.Add("value", _cart.Total);
        TrackEvent("add_to_cart", dictionary);
    }

    /// <summary>
    /// The indexer replaces the quantity already put in by OfferToDictionary; calling Add for that
    /// key would throw ArgumentException because the key exists.
    /// </summary>
    public void AddToCart(ProductOffer offer, double qty)
    {
        var dictionary = OfferToDictionary(offer);
        dictionary["quantity"] = qty;
        dictionary.Add("currency", "RUB");
        dictionary.Add("value", _cart.Total);
        TrackEvent("add_to_cart", dictionary);
    }

    public void RemoveFromCart(ProductOffer offer)
    {
        var dictionary = OfferToDictionary(offer);
        dictionary.Add("currency", "RUB");
        dictionary.Add("value", _cart.Total);
        TrackEvent("remove_from_cart", dictionary);
    }

    /// <summary>
    /// Same as the qty overload of AddToCart, except for the event name.
    /// </summary>
    public void RemoveFromCart(ProductOffer offer, double qty)
    {
        var dictionary = OfferToDictionary(offer);
        dictionary["quantity"] = qty;
        dictionary.Add("currency", "RUB");
        dictionary.Add("value", _cart.Total);
        TrackEvent("remove_from_cart", dictionary);
    }

    /// <summary>
    /// A missing title becomes "unknown" and a missing price becomes 0, so the event always carries
    /// all four keys.
    /// </summary>
    public void ViewProductCard(Product product)
    {
        var results = new Dictionary<string, object>
        {
            { "item_category", GetCategory(product) },
            { "item_name", product.Title ?? "unknown" },
            { "item_id", product.Id },
            { "price", product.Price?.Value ?? 0d },
        };

        TrackEvent("view_item", results);
    }

    /// <summary>
    /// Both start and end are inclusive indexes. For example, start 0 and end 2 send three
    /// view_item_list events, one per product. end must be below products.Count, or the indexer
    /// throws.
    /// </summary>
    public void ViewProductList(IReadOnlyList<ProductItemViewModel> products,
        int start,
        int end)
    {
        for (var i = start; i <= end; i++)
        {
            var product = products[i].Product;

            var results = new Dictionary<string, object>
            {
                { "item_category", GetCategory(product) },
                { "item_name", product.Title ?? "unknown" },
                { "item_id", product.Id },
                { "price", product.Price?.Value ?? 0d },
            };

            TrackEvent("view_item_list", results);
        }
    }

    public void ViewPromotion(Promotion promotion)
    {
        TrackPromotion("view_promotion", promotion);
    }

    public void ClickPromotion(Promotion promotion)
    {
        TrackPromotion("select_promotion", promotion);
    }

    /// <summary>
    /// Shared by view_promotion and select_promotion, with action used as the event name. Positions
    /// are joined with ", ", so positions A and B give "A, B". The promotion name is sent twice, as
    /// creative_name and as promotion_name. A blank GimaId is replaced by a fixed five-zero code,
    /// so the items key is never empty.
    /// </summary>
    private void TrackPromotion(string action, Promotion promotion)
    {
        var results = new Dictionary<string, object>
        {
            { "creative_name", promotion.Name },
            { "creative_slot", string.Join(", ", promotion.Positions) },
            { "location_id", _ecomContext.ActiveStore.Id },
            { "promotion_id", promotion.Id },
            { "promotion_name", promotion.Name },
            {
                "items",
                string.IsNullOrWhiteSpace(promotion.GimaId)
                    ? "00000"
                    : promotion.GimaId
            },
        };

        TrackEvent(action, results);
    }

    public void Checkout(FirebaseCheckoutProgress progress)
    {
        // checkout_step is the numeric value of the enum member, so renumbering
        // FirebaseCheckoutProgress changes the reported steps.
        var step = (int)progress;
        TrackEvent("checkout_progress",
            new Dictionary<string, object>
            {
                { "checkout_step", step },
                { "value", _cart.Total },
                { "currency", "RUB" }
            });
    }

    public void Search(string query)
    {
        var results = new Dictionary<string, string>
            { { "search_term", query } };
        TrackEvent("view_search_results", results);
    }

    /// <summary>
    /// For example, "catalog" with parameter "42" is tracked as "catalog_42"; a blank parameter
    /// sends the bare name.
    /// </summary>
    public void Screen(string screenName, string parameter = null)
    {
        TrackScreen(string.IsNullOrWhiteSpace(parameter)
            ? screenName
            : $"{screenName}_{parameter}");
    }

    /// <summary>
    /// Unlike Screen, this sends screen_view as an ordinary event through TrackEvent.
    /// </summary>
    public void ManualScreenView(string screenName)
    {
        TrackEvent("screen_view", new Dictionary<string, string>
        {
            { "screen_name", screenName },
        });
    }

    public void ButtonClick(string buttonName,
        string screenNameOptional = null)
    {
        string screenName;
        // An explicit non-blank screen name wins. Otherwise the text before the first underscore
        // is used: "cart_checkout" gives "cart". A button name with no underscore, or one starting
        // with an underscore (index -1 or 0), gives "unknown".
        if (string.IsNullOrWhiteSpace(screenNameOptional))
        {
            var delimiterIndex = buttonName.IndexOf('_');
            screenName = delimiterIndex > 0
                ? buttonName[..delimiterIndex]
                : "unknown";
        }
        else
        {
            screenName = screenNameOptional;
        }

        var results = new Dictionary<string, string>
        {
            { "screenname", screenName },
            { "classname", buttonName },
        };

        TrackEvent("buttons", results);
    }


    public void SuccessfulPurchase(OrderDetailsDto[] orderDetails)
    {
        // An empty array sends nothing. Two orders with the same IsAdult value, or three or more
        // orders, fall through to the last branch and send one event per order.
        if (orderDetails.Length == 1)
        {
            SuccessfulPurchaseInternal(orderDetails.First());
        }
        else if (orderDetails.Length == 2
                 && orderDetails[0].Order.IsAdult != orderDetails[1].Order.IsAdult)
        {
            var nonAdult = orderDetails.First(x => !x.Order.IsAdult);
            var adult = orderDetails.First(x => x.Order.IsAdult);
            // The non-adult number always comes first, whatever the array order: "1001" and "1002"
            // give "1001-1002".
            var orderNumber = nonAdult.Order.Number + '-' + adult.Order.Number;
            // Only the first payment of each order is summed, so each order needs at least one
            // payment.
            var totalPaymentsSum = nonAdult.Payments[0].Sum.Value +
                                   adult.Payments[0].Sum.Value;
            // Shipping is always reported as 0 on every purchase path.
            var shippingCost = 0;
            SuccessfulPurchaseInternal(orderNumber, shippingCost, (double)totalPaymentsSum);
        }
        else if (orderDetails.Length > 0)
        {
            // In case we have multiple orders,
            // just send a notification about each order
            orderDetails.ForEach(SuccessfulPurchaseInternal);
        }
    }

    private void SuccessfulPurchaseInternal(OrderDetailsDto order)
    {
        var transactionId = order.Order.Number;
        var totalPaymentsSum = order.Payments[0].Sum.Value;
        var shippingCost = 0;
        SuccessfulPurchaseInternal(transactionId, shippingCost, (double)totalPaymentsSum);
    }

    /// <summary>
    /// Every purchase event carries the same fixed affiliation and currency alongside the given id,
    /// shipping and value.
    /// </summary>
    private void SuccessfulPurchaseInternal(string transactionId, double shippingCost, double cost)
    {
        var results = new Dictionary<string, object>
        {
            { "affiliation", "Lanmerio" },
            { "shipping", shippingCost },
            { "transaction_id", transactionId },
            { "value", cost },
            { "currency", "RUB" },
        };

        TrackEvent("purchase", results);
    }

    /// <summary>
    /// Popup click and close send the same FromPromotion payload and differ only in the event name.
    /// </summary>
    public void PopupClick(ExtraPromotion promotion)
    {
        var results = FromPromotion(promotion);

        TrackEvent("popup_click", results);
    }

    public void PopupClose(ExtraPromotion promotion)
    {
        var results = FromPromotion(promotion);

        TrackEvent("popup_close", results);
    }
    
    public void NewYearGamePlay(NewYearGamePlayPosition position, NewYearGamePlayType type)
    {
        // An enum member without a member value is sent as an empty string.
        TrackEvent("playgame", new Dictionary<string, object>
        {
            {"place", position.GetEnumMemberValue() ?? ""},
            {"informertype", type.GetEnumMemberValue() ?? ""}
        });
    }

    /// <summary>
    /// Returns a new dictionary on each call, so callers can add or overwrite keys. A null offer Id
    /// becomes the default value of its type.
    /// </summary>
    private static IDictionary<string, object> OfferToDictionary(ProductOffer offer)
    {
        return new Dictionary<string, object>
        {
            { "quantity", offer.Qty },
            { "item_category", GetCategory(offer) },
            { "item_name", offer.Name ?? string.Empty },
            { "item_id", offer.Id.GetValueOrDefault() },
            { "price", offer.Price }
        };
    }

    /// <summary>
    /// A blank category gives an empty string. Otherwise the category is placed after a fixed
    /// top-level segment and a slash.
    /// </summary>
    private static string GetCategory(ProductOffer offer)
    {
        var category = offer.GetPlainCategory();
        return string.IsNullOrWhiteSpace(category) ? string.Empty : $"Главная/{category}";
    }

    /// <summary>
    /// Applies the same category rule as the ProductOffer overload.
    /// </summary>
    private static string GetCategory(Product offer)
    {
        var category = offer.GetPlainCategory();
        return string.IsNullOrWhiteSpace(category) ? string.Empty : $"Главная/{category}";
    }

    /// <summary>
    /// Missing enum member values and a null TransitionCode become empty strings, and null
    /// LocationId and RegionId become their defaults. ToShortDateString formats BeginsOn using the
    /// current culture.
    /// </summary>
    private static Dictionary<string, object> FromPromotion(
        ExtraPromotion promotion)
    {
        var locationString =
            promotion.Location.GetEnumMemberValue() ?? string.Empty;
        var transitionString = promotion.Transition.GetEnumMemberValue()
                               ?? string.Empty;
        var beginsString = promotion.BeginsOn.ToShortDateString();

        var results = new Dictionary<string, object>
        {
            { "popup_id", promotion.Id },
            { "popup_name", promotion.Name },
            { "popup_from", locationString },
            { "popup_from_id", promotion.LocationId.GetValueOrDefault() },
            { "popup_to", transitionString },
            { "popup_to_id", promotion.TransitionCode ?? string.Empty },
            { "popup_region", promotion.RegionId.GetValueOrDefault() },
            { "popup_begins", beginsString },
            { "popup_url", promotion.Picture },
        };
        return results;
    }
}
