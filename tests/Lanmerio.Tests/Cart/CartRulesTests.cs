/*
 * Exercises cart, quantity-entry, store and checkout rules through a TestApp that resolves the
 * real services against a faked backend. Guest carts come straight from the container and keep
 * their lines in IPersistence. Signed-in carts are built by CartOf over RemoteCartService and fed
 * canned server replies, which are registered before sign-in. Cart tests clear the cart or its
 * cache first, so no earlier line counts toward their totals. Each signed-in test logs out in a
 * finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Tests.Profile;
using Newtonsoft.Json;
using Lanmerio.Tests.Core;
using Xunit;

namespace Lanmerio.Tests.Cart
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these cart changes cannot
    /// interleave with other tests in AppCollection.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class CartRulesTests
    {
        [Fact]
        public async Task A_guest_cart_adds_by_basket_step_up_to_the_stock_and_drops_to_zero_below_one_step()
        {
            var app = new TestApp();
            // The full type name is needed because, inside this test namespace, a bare Cart would
            // bind to the enclosing Cart namespace.
            var cart = app.Resolve<Lanmerio.Common.Ecom.Cart.Cart>();
            await cart.Clear();

            // Adding the same offer twice merges it into one line of quantity 2, which already
            // equals its stock of 2.
            Assert.True(await cart.AddItem(TestData.Offer(1, price: 100, qty: 1, stock: 2)));
            Assert.True(await cart.AddItem(TestData.Offer(1, price: 100, qty: 1, stock: 2)));
            // Offer 2 is sold in half steps, so 0.5 at 45.5 adds 22.75.
            Assert.True(await cart.AddItem(TestData.Offer(2, price: 45.5, qty: 0.5, stock: 3, step: 0.5)));
            var line = Assert.Single(cart.Items, i => i.Id == 1);
            Assert.Equal(2, line.Qty);
            // One more unit would make 3 against a stock of 2, so the increment fails and the
            // quantity stays 2.
            Assert.True((await cart.IncrementItemQty(line, 1)).IsFailure);
            // 2 × 100 + 0.5 × 45.5 = 200 + 22.75 = 222.75.
            Assert.Equal(222.75, cart.Total);

            var halves = cart.Items.Single(i => i.Id == 2);
            // Taking one 0.5 step from a 0.5 line leaves zero, and the total drops by 22.75 to
            // 200.
            Assert.True((await cart.DecrementItemQty(halves, 0.5)).IsSuccess);
            Assert.Equal(0, halves.Qty);
            Assert.Equal(200, cart.Total);
        }

        [Fact]
        public async Task A_guest_cart_stores_a_quantity_change_on_the_modification_changed()
        {
            var app = new TestApp();
            var cart = app.Resolve<Lanmerio.Common.Ecom.Cart.Cart>();
            await cart.Clear();

            // The same product id with different sizes makes two separate lines, S then L, each of
            // quantity 1.
            Assert.True(await cart.AddItem(TestData.Offer(6, price: 599, qty: 1, stock: 5, size: "S")));
            Assert.True(await cart.AddItem(TestData.Offer(6, price: 599, qty: 1, stock: 5, size: "L")));
            Assert.True((await cart.IncrementItemQty(cart.Items[1], 1)).IsSuccess);

            // This reads back what the cart wrote to storage rather than its in-memory items: each
            // line keeps its chosen size and quantity, in insertion order.
            var stored = await app.Resolve<IPersistence>().TryGet<List<ProductOffer>>("ITEMS_PERSISTENCE_KEY_0");
            Assert.Equal(new[] { ("S", 1d), ("L", 2d) }, stored.Select(i => (i.SelectedModifications[0].Value.Key, i.Qty)));

            // Removing the L line rewrites storage, so only S remains.
            Assert.True((await cart.RemoveItem(cart.Items[1])).IsSuccess);
            stored = await app.Resolve<IPersistence>().TryGet<List<ProductOffer>>("ITEMS_PERSISTENCE_KEY_0");
            Assert.Equal("S", Assert.Single(stored).SelectedModifications[0].Value.Key);
        }

        // A signed-in cart whose only line, cucumbers, is out of stock.
        private static readonly string CucumbersOutOfStock = JsonConvert.SerializeObject(new CartDto
        {
            Summary = new Summary { Sum = new Money { Value = 0 }, Total = new Money { Value = 0 }, Discounts = new(), PromoCodes = new() },
            Items = new(),
            ItemsUnavailable = new() { new CartItemDto { Count = 1, Product = new CartProductDto
            {
                Id = 1005, ProductId = "1005", GimaId = "501005", Name = "Огурцы короткоплодные", Code = "cucumber",
                SaleActive = true, Weight = 1, BasketStep = 1, Image = new Image { Id = 10051 }
            } } },
            MinCart = new MinCart()
        });

        /// <summary>
        /// Builds a cart bound to the given user instead of the container's, so the test decides
        /// when sign-in happens and which server replies the cart sees. Every other dependency
        /// comes from the app.
        /// </summary>
        private static Lanmerio.Common.Ecom.Cart.Cart CartOf(TestApp app, SignedInUser user) =>
            new(new RemoteCartService(app.Resolve<IEcomApi>(), Edges.Executor()), app.Resolve<IPersistence>(), app.Resolve<IEcomSettings>(),
                user, app.Resolve<IEcomContext>(), app.Messages, app.Resolve<Lanmerio.Common.Managers.Dialogs.ICurrentStoreSelectDialog>(), app.Resolve<CashbackLimitNotifier>());

        [Fact]
        public async Task An_unavailable_item_the_server_fails_to_remove_stays_unavailable()
        {
            var app = new TestApp();
            // Starting signed out lets the test register backend answers before LogIn makes the
            // cart load from the server.
            var user = new SignedInUser { Authorized = false };
            var cart = CartOf(app, user);
            await cart.ClearCache();
            // Both answers must be in place before LogIn: the cart data reply holds only the
            // unavailable cucumbers, and /cart/item calls fail with 500.
            app.Backend.Answer("/cart/data", HttpStatusCode.OK, CucumbersOutOfStock);
            app.Backend.Answer("/cart/item", HttpStatusCode.InternalServerError, "{}");
            await user.LogIn();
            try
            {
                var cucumbers = Assert.Single(cart.ItemsUnavailable);
                // The server's 500 makes the removal fail, and the cart must not drop the line
                // locally anyway.
                Assert.True((await cart.RemoveUnavailableItem(cucumbers)).IsFailure);
                // Assert.Same checks for the same instance, not an equal copy, so the unavailable
                // list was left untouched.
                Assert.Same(cucumbers, Assert.Single(cart.ItemsUnavailable));
                Assert.Empty(cart.Items);
            }
            finally
            {
                // Logging out in finally keeps a failed assertion from leaving the user signed in.
                await user.LogOut();
            }
        }

        [Fact]
        public async Task A_guest_basket_the_server_fails_to_take_at_sign_in_is_kept()
        {
            var app = new TestApp();
            var user = new SignedInUser { Authorized = false };
            var cart = CartOf(app, user);
            await cart.ClearCache();
            // The guest line is added before sign-in; the failing item call then refuses to take
            // it into the server cart.
            Assert.True(await cart.AddItem(TestData.Offer(1, price: 100, qty: 1, stock: 2)));
            app.Backend.Answer("/cart/data", HttpStatusCode.OK, CucumbersOutOfStock);
            app.Backend.Answer("/cart/item", HttpStatusCode.InternalServerError, "{}");
            await user.LogIn();
            try
            {
                // The guest line with id 1 survives as the only available line, although the
                // server cart has no available items.
                Assert.Equal(1, Assert.Single(cart.Items).Id);
            }
            finally
            {
                await user.LogOut();
            }
        }

        [Fact]
        public void A_weight_quantity_typed_as_a_lone_dot_or_with_an_apostrophe_is_read_as_a_number()
        {
            var handler = new Lanmerio.Common.Ecom.Cart.Managers.ManualQtyHandler();
            var apples = TestData.Offer(3, price: 120, qty: 1, stock: 20, step: 0.5, unit: Lanmerio.Common.Ecom.Products.ProductUnitType.Kilogram_1);

            // A lone dot is completed with a leading zero and the unit is appended.
            Assert.Equal("0. кг", handler.OnQtyEnteredManually(apples, "", "."));
            // The apostrophe is dropped from the typed text, so 1'5 reads as 15 rather than 1.5.
            Assert.Equal("15 кг", handler.OnQtyEnteredManually(apples, "1 кг", "1'5 кг"));
        }

        [Fact]
        public async Task The_default_store_is_the_default_stores_of_the_default_city_and_unknown_regions_are_left_out()
        {
            var app = await new TestApp().WithStore();
            // AllCityShops groups stores by city. The groups come in this order, and the first
            // group holds stores 11 and 12.
            var stores = (await app.Resolve<IStoreService>().AllCityShops()).Value.ToList();

            Assert.Equal(new[] { "Москва", "Санкт-Петербург" }, stores.Select(g => g.Key.Name));
            Assert.Equal(new[] { 11, 12 }, stores[0].Select(s => s.Id));
            // Store 99 belongs to a region the app does not know, and it is left out of every
            // group.
            Assert.DoesNotContain(stores.SelectMany(g => g), s => s.Id == 99);
            // The default store is 12, one of the first city's stores.
            Assert.Equal(12, (await app.Resolve<IStoreService>().DefaultStore()).Value.Id);
        }

        [Fact]
        public async Task The_minimum_order_follows_the_receiving_method_and_adult_items()
        {
            var app = await new TestApp().WithStore();
            var minCosts = (await app.Resolve<IStoreService>().DefaultStore()).Value.MinCosts;

            // Delivery needs 1000. Pickup needs 500, or 700 when the second argument marks adult
            // items.
            Assert.Equal(1000, minCosts.GetMinCost(ReceivingMethod.Delivery, false));
            Assert.Equal(500, minCosts.GetMinCost(ReceivingMethod.Pickup, false));
            Assert.Equal(700, minCosts.GetMinCost(ReceivingMethod.Pickup, true));
            // RegionDefault falls back to the delivery minimum of 1000.
            Assert.Equal(1000, minCosts.GetMinCost(ReceivingMethod.RegionDefault, false));
        }
    
        [Fact]
        public async Task Checkout_needs_a_slot_except_for_express_delivery_and_a_well_formed_e_mail()
        {
            var app = await (await new TestApp().WithAppConfig()).WithStore();
            var context = app.Resolve<IEcomContext>();
            // The view model reads the receiving method from this shared context. That is why
            // switching it at the end changes validity without building a new view model.
            context.ReceivingMethod = ReceivingMethod.Delivery;
            var checkout = app.Resolve<System.Func<CheckoutViewModel.Parameter, CheckoutViewModel>>()(new CheckoutViewModel.Parameter(false, false, null));

            // With delivery chosen and no date set, the slot is missing and the required-field
            // error shows.
            Assert.False(checkout.IsDeliveryValid);
            Assert.Equal("Обязательное поле", checkout.DeliveryError);
            checkout.SelectedDeliveryDate = "2026-12-14";
            Assert.True(checkout.IsDeliveryValid);
            Assert.Equal(string.Empty, checkout.DeliveryError);

            // An address with no domain gives the format error, an empty value gives the required
            // error, and a complete address clears the error.
            checkout.Email = "ivan@";
            Assert.Equal("Проверьте формат почты", checkout.EmailError);
            checkout.Email = "";
            Assert.Equal("Обязательное поле", checkout.EmailError);
            checkout.Email = "ivan@mail.example";
            Assert.Equal(string.Empty, checkout.EmailError);
            // A valid slot and e-mail alone do not enable the payment button.
            Assert.False(checkout.PaymentButtonEnabled);

            // With the slot cleared again, express delivery still passes because it needs no slot.
            checkout.SelectedDeliveryDate = null;
            context.ReceivingMethod = ReceivingMethod.ExpressDelivery;
            Assert.True(checkout.IsDeliveryValid);
        }
    }
}
