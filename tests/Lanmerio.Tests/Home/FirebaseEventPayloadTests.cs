/*
 * Records the analytics events that CoreFirebaseAnalytics builds. A subclass overrides every sink
 * method to keep each event's name and payload instead of sending them. It runs with no cart or
 * e-commerce context. The tests check how purchases are grouped when an order contains adult
 * goods, and how a button click gets its screen name.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Analytics.Firebase;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Tests.Profile;
using Xunit;

namespace Lanmerio.Tests.Home;

/// <summary>
/// The analytics events the app builds for the platform's Firebase SDK, and what they carry.
/// </summary>
public class FirebaseEventPayloadTests
{
    /// <summary>
    /// Stands where the platform's Firebase SDK is called: records each event as sent.
    /// </summary>
    private class FirebaseSdk() : CoreFirebaseAnalytics(new UserContext(new MemoryCache()), cart: null, ecomContext: null)
    {
        /// <summary>
        /// Both the object and the string payload overloads end up in this list, and events without
        /// parameters are stored with an empty payload.
        /// </summary>
        public readonly List<(string Name, IDictionary<string, object> Payload)> Events = new();

        protected override void TrackEvent(string eventName, IDictionary<string, object> parameters) =>
            Events.Add((eventName, parameters));

        public override void TrackEvent(string eventName, IDictionary<string, string> parameters) =>
            Events.Add((eventName, parameters.ToDictionary(p => p.Key, p => (object)p.Value)));

        public override void TrackEvent(string eventName) => Events.Add((eventName, new Dictionary<string, object>()));

        public override void TrackScreen(string screenName) => Events.Add(("screen:" + screenName, new Dictionary<string, object>()));

        /// <summary>
        /// Does nothing, so no profile is needed.
        /// </summary>
        protected override void SetUserId(ProfileModel model) { }
    }

    /// <summary>
    /// Each order gets one payment, so the paid sum is that order's whole value.
    /// </summary>
    private static OrderDetailsDto Order(string number, bool adult, decimal paid) => new()
    {
        Order = new OrderDetailsDto.OrderInfoDto { Number = number, IsAdult = adult },
        Payments = new[] { new OrderDetailsDto.PaymentDto { Sum = paid } }
    };

    [Fact]
    public void An_order_split_off_for_adult_goods_is_reported_as_one_purchase_while_other_orders_go_one_by_one()
    {
        var firebase = new FirebaseSdk();

        // The first batch holds an adult order, so it is reported as one purchase. Its id is
        // "A-1-A-2", even though A-2 was given first, and its value is 700 + 1300 = 2000. The
        // second batch has no adult order and gives two events, worth 100 and 200.
        firebase.SuccessfulPurchase(new[] { Order("A-2", adult: true, 700m), Order("A-1", adult: false, 1300m) });
        firebase.SuccessfulPurchase(new[] { Order("B-1", adult: false, 100m), Order("B-2", adult: false, 200m) });

        Assert.All(firebase.Events, e => Assert.Equal("purchase", e.Name));
        Assert.Equal(new[] { "A-1-A-2", "B-1", "B-2" }, firebase.Events.Select(e => e.Payload["transaction_id"]));
        // The values come out as doubles, even though the payments are decimals.
        Assert.Equal(new object[] { 2000d, 100d, 200d }, firebase.Events.Select(e => e.Payload["value"]));
        Assert.Equal("RUB", firebase.Events[0].Payload["currency"]);
        Assert.Equal(0d, firebase.Events[0].Payload["shipping"]);
    }

    /// <summary>
    /// "cart_pay" takes "cart" from the text before the underscore. "_pay" has an empty prefix and
    /// falls back to "unknown". An explicit screen, "search", is used instead of the "main" prefix.
    /// </summary>
    [Theory]
    [InlineData("cart_pay", null, "cart")]
    [InlineData("_pay", null, "unknown")]
    [InlineData("main_tap_on_search", "search", "search")]
    public void A_button_click_names_its_screen_from_the_button_prefix_unless_given(string button, string screen, string reported)
    {
        var firebase = new FirebaseSdk();

        firebase.ButtonClick(button, screen);

        var (name, payload) = Assert.Single(firebase.Events);
        Assert.Equal("buttons", name);
        Assert.Equal(reported, payload["screenname"]);
        Assert.Equal(button, payload["classname"]);
    }
}
