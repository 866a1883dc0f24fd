/*
 * Checks catalogue rules on resolved repositories and view models rather than on the started app:
 * search history, sort options, filter counts, tile prices and badges, and modification choices in
 * the cart. FakeBackend answers supply server replies, and some of them read the request body to
 * compute a product count. Tests count the requests sent to show caching and batching. Screens
 * that take parameters come from container factories, and the filter screen gets its parameter
 * through a token pushed to the data broker. Short fixed delays let asynchronous recounts and cart
 * updates finish before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Tests.Core;
using Xunit;

namespace Lanmerio.Tests.Catalog
{
    [Collection(AppCollection.Name)]
    public class CatalogRulesTests
    {
        [Fact]
        public async Task Search_history_keeps_twenty_queries_newest_first_without_case_duplicates()
        {
            var app = new TestApp();
            var history = app.Resolve<SearchQueryHistoryRepository>();
            // Clearing first makes the count below exact.
            await history.ClearSearchHistory();
            for (var i = 1; i <= 20; i++)
                await history.AddSearchQueryEntry("запрос " + i);

            // A 21st distinct query pushes out the oldest, the first query.
            await history.AddSearchQueryEntry("молоко");
            // Re-adding query 20 with a capital letter matches the stored entry
            // case-insensitively. It moves to the front with its stored lower-case spelling
            // instead of being added as a duplicate.
            await history.AddSearchQueryEntry("Запрос 20");

            // A new repository over the same cache reads what was stored rather than an in-memory
            // copy.
            var saved = await new SearchQueryHistoryRepository(app.Resolve<ICache>()).GetSearchQueryHistory();
            Assert.Equal(20, saved.Count);
            // Newest first: the moved query 20, then молоко, then query 19.
            Assert.Equal(new[] { "запрос 20", "молоко", "запрос 19" }, saved.Take(3));
            Assert.DoesNotContain("запрос 1", saved);
        }

        [Fact]
        public async Task Sort_options_come_in_their_serial_order_from_the_server_and_from_the_cache()
        {
            var app = new TestApp();
            // Removing the cached sort types forces the first call to go to the server.
            await app.Resolve<ICache>().Remove("sort_type_cache");
            // The server lists the serials out of order, as 3, 1, 2.
            app.Backend.Answer("/catalog/order-fields", HttpStatusCode.OK, "{\"items\":["
                + "{\"serial\":3,\"name\":\"Сначала дешевые\",\"field\":\"price\",\"direction\":\"asc\"},"
                + "{\"serial\":1,\"name\":\"По популярности\",\"field\":\"rank\",\"direction\":\"desc\"},"
                + "{\"serial\":2,\"name\":\"По названию\",\"field\":\"name\",\"direction\":\"asc\"}]}");
            var repository = app.Resolve<IProductsRepository>();

            var fromServer = (await repository.GetSortTypes()).Value.Items.Select(s => s.SerialNumber).ToList();
            var fromCache = (await repository.GetSortTypes()).Value.Items.Select(s => s.SerialNumber).ToList();

            // Both reads come back sorted by serial.
            Assert.Equal(new[] { 1, 2, 3 }, fromServer);
            Assert.Equal(new[] { 1, 2, 3 }, fromCache);
            // Only one request went out, so the second read was served from the cache.
            Assert.Single(app.Backend.Requests, r => r.EndsWith("/catalog/order-fields"));
        }

        [Fact]
        public async Task Choosing_a_filter_recounts_the_products_and_remove_all_resets_every_filter()
        {
            var app = await new TestApp().WithStore();
            // The fake count is 5 whenever the request body names in_stock, and 0 otherwise.
            app.Backend.Answer("/catalog/filter", async request =>
            {
                var body = await request.Content.ReadAsStringAsync();
                return FakeBackend.Json(HttpStatusCode.OK, body.Contains("in_stock") ? "{\"productCounter\":5}" : "{\"productCounter\":0}");
            });
            var inStock = new ProductFilter("в наличии", "in_stock", null, ProductFilterType.Check, false, false, -1, 1, null, null, null, true, Array.Empty<ProductFilterMultiItem>());
            // The initial result reports 12 products for the milk query, which the apply text
            // shows before any recount.
            var parameter = new ProductFiltersViewModel.Parameter(
                new ProductFilterResult(new[] { inStock }, Array.Empty<RequestRedirect>(), 12, new Dictionary<string, object>()), null, "milk");
            // The parameter is pushed to the data broker, and the screen factory receives only the
            // token.
            var screen = app.Resolve<Func<BrokerToken, ProductFiltersViewModel>>()(app.Resolve<IDataBroker>().Push(parameter));
            await screen.Start();
            Assert.Equal("Показать 12 товаров", screen.ApplyText);

            var check = Assert.IsType<ProductCheckFilterItemViewModel>(Assert.Single(screen.Filters));
            // Checking the filter starts an asynchronous recount, and the delay gives the fake
            // reply time to land.
            check.IsChecked = true;
            await Task.Delay(300);
            // The selected-chip row lists the chosen filter and ends with a remove-all chip.
            Assert.Equal(new[] { "Только в наличии", "Удалить все" }, screen.SelectedFilters.Select(f => f.Text));
            Assert.Equal("Показать 5 товаров", screen.ApplyText);

            // Triggering the last chip, remove all, unchecks every filter and recounts with none
            // chosen, which the fake answers with 0.
            screen.SelectedFilterSelectedCommand.Trigger(screen.SelectedFilters.Last());
            await Task.Delay(300);
            Assert.False(check.IsChecked);
            Assert.Empty(screen.SelectedFilters);
            // A zero count shows the not-found text and disables applying.
            Assert.Equal("Товары не найдены", screen.ApplyText);
            Assert.False(screen.ApplyAvailable);
        }

        /// <summary>
        /// Builds the filter screen over two check filters. The fake recount waits delay ms and
        /// subtracts 4 for in_stock and 3 for promo_only from 12: both filters give 5, in_stock
        /// alone gives 8, promo_only alone gives 9, and none gives 12.
        /// </summary>
        private static async Task<ProductFiltersViewModel> TwoCheckFilters(TestApp app, int delay)
        {
            app.Backend.Answer("/catalog/filter", async request =>
            {
                var body = await request.Content.ReadAsStringAsync();
                await Task.Delay(delay);
                var count = 12 - (body.Contains("in_stock") ? 4 : 0) - (body.Contains("promo_only") ? 3 : 0);
                return FakeBackend.Json(HttpStatusCode.OK, "{\"productCounter\":" + count + "}");
            });
            ProductFilter Check(string name, string code, int sort) => new(name, code, null, ProductFilterType.Check, false, false, -1, sort, null, null, null, true, Array.Empty<ProductFilterMultiItem>());
            var parameter = new ProductFiltersViewModel.Parameter(
                new ProductFilterResult(new[] { Check("в наличии", "in_stock", 1), Check("со скидкой", "promo_only", 2) }, Array.Empty<RequestRedirect>(), 12, new Dictionary<string, object>()), null, "milk");
            var screen = app.Resolve<Func<BrokerToken, ProductFiltersViewModel>>()(app.Resolve<IDataBroker>().Push(parameter));
            await screen.Start();
            return screen;
        }

        [Fact]
        public async Task Remove_all_with_two_filters_chosen_recounts_once_with_none_chosen()
        {
            var app = await new TestApp().WithStore();
            var screen = await TwoCheckFilters(app, 100);
            // Each check waits 400 ms, longer than the 100 ms reply, so every recount finishes
            // before the next change.
            foreach (var check in screen.Filters.Cast<ProductCheckFilterItemViewModel>())
            {
                check.IsChecked = true;
                await Task.Delay(400);
            }
            Assert.Equal("Показать 5 товаров", screen.ApplyText);
            // The request count so far is recorded, so only the requests caused by remove all are
            // counted.
            var sent = app.Backend.Requests.Count;

            screen.SelectedFilterSelectedCommand.Trigger(screen.SelectedFilters.Last());
            await Task.Delay(1000);
            Assert.Equal("Показать 12 товаров", screen.ApplyText);
            // Clearing both filters sent a single recount rather than one per filter, and it
            // returned the full 12.
            Assert.Single(app.Backend.Requests.Skip(sent), r => r.Contains("/catalog/filter"));
        }

        [Fact]
        public async Task A_filter_chosen_while_a_count_is_pending_is_counted_once_that_returns()
        {
            var app = await new TestApp().WithStore();
            var screen = await TwoCheckFilters(app, 300);
            var checks = screen.Filters.Cast<ProductCheckFilterItemViewModel>().ToList();

            // The second filter is checked 100 ms in, while the first 300 ms count is still
            // pending.
            checks[0].IsChecked = true;
            await Task.Delay(100);
            checks[1].IsChecked = true;
            await Task.Delay(1000);
            // The final text shows 5, the count for both filters. So the change made during the
            // pending count was recounted after it returned, rather than the single-filter 8
            // standing.
            Assert.Equal("Показать 5 товаров", screen.ApplyText);
            Assert.True(screen.ApplyAvailable);
        }

        /// <summary>
        /// With stock at pickup the tile shows the product's own price, 1 234,50 with a no-break
        /// space between thousands. With no stock it shows the lowest price elsewhere after "от",
        /// both for pickup and for the region default.
        /// </summary>
        [Theory]
        [InlineData(ReceivingMethod.Pickup, 3, null, "1\u00A0234,50 ₽")]
        [InlineData(ReceivingMethod.Pickup, 0, 99.9, "от 99,90 ₽")]
        [InlineData(ReceivingMethod.RegionDefault, 0, 99.9, "от 99,90 ₽")]
        public async Task A_product_tile_shows_its_price_here_or_the_lowest_price_elsewhere(ReceivingMethod method, double stock, double? priceFrom, string price)
        {
            var app = await new TestApp().WithAppConfig();
            app.Resolve<IEcomContext>().ReceivingMethod = method;
            var product = new Product
            {
                Id = 7, ProductId = "7", Name = "Сыр", Price = new Price { Value = 1234.5 }, BasketStep = 1,
                Stock = new Stock { Qty = stock, PriceFrom = priceFrom, Shops = { new AvailableShop { Id = 1 }, new AvailableShop { Id = 2 }, new AvailableShop { Id = 3 } } },
                Modifications = new List<ProductModification>(),
            };

            // The tile view model comes from a container factory that takes the product and a list
            // collecting its disposables.
            var tile = app.Resolve<Func<Product, ICollection<IDisposable>, ProductItemViewModel>>()(product, new List<IDisposable>());

            Assert.Equal(price, tile.Price);
        }

        [Fact]
        public async Task A_discount_shows_only_with_an_old_price_and_tops_the_badges()
        {
            var app = await new TestApp().WithAppConfig();
            app.Resolve<IEcomContext>().ReceivingMethod = ReceivingMethod.Pickup;
            // Both cheeses carry a discount of 10 and the new flag; only the old price differs.
            Product Cheese(Price oldPrice) => new Product
            {
                Id = 8, ProductId = "8", Name = "Сыр", Price = new Price { Value = 90 }, OldPrice = oldPrice, BasketStep = 1, IsNew = true,
                Discount = new Discount(10, 10, new DateTime(2026, 12, 31), false),
                Stock = new Stock { Qty = 5 }, Modifications = new List<ProductModification>(),
            };
            var factory = app.Resolve<Func<Product, ICollection<IDisposable>, ProductItemViewModel>>();

            var onSale = factory(Cheese(new Price { Value = 100 }), new List<IDisposable>());
            var noOldPrice = factory(Cheese(null), new List<IDisposable>());

            // With an old price of 100 over 90 the sale is active. It shows -10 and its end as
            // day.month, and the discount badge comes before the new badge.
            Assert.True(onSale.SaleAndInStock);
            Assert.Equal("-10", onSale.DiscountValue);
            Assert.Equal("до 31.12", onSale.DiscountEndDate);
            Assert.Equal(new[] { ProductBadge.Discount, ProductBadge.NewProduct }, onSale.VisibleBadges);
            // Without an old price the discount is ignored: the sale is inactive and only the new
            // badge remains.
            Assert.False(noOldPrice.IsSaleActive);
            Assert.Equal(new[] { ProductBadge.NewProduct }, noOldPrice.VisibleBadges);
        }
    
        [Fact]
        public async Task Each_choice_of_modifications_is_its_own_cart_line_and_all_lines_share_the_stock()
        {
            var app = await new TestApp().WithAppConfig();
            var cart = app.Resolve<Lanmerio.Common.Ecom.Cart.Cart>();
            await cart.Clear();
            // Builds a modification whose values use the given keys as both key and description,
            // with no images.
            ProductModification Modification(string code, params string[] keys) => new ProductModification
            {
                Code = code, Name = code, Values = keys.Select(k => new ProductModificationValue { Key = k, Description = k, ImageIds = new List<string>() }).ToList(),
            };
            var product = new Product
            {
                Id = 30, ProductId = "30", Title = "Футболка", Price = new Price { Value = 500 }, BasketStep = 1, Stock = new Stock { Qty = 3 },
                Modifications = new List<ProductModification> { Modification("color", "red", "blue"), Modification("size", "S", "M") },
            };
            var popup = app.Resolve<Func<PopupModificationsViewModel.Parameter, PopupModificationsViewModel>>()(new PopupModificationsViewModel.Parameter(product));
            await popup.Start();
            // Writes a choice of one value of one modification into the popup.
            void Choose(int modification, int value) => popup.WriteSelected(popup.Modifications[modification], popup.Modifications[modification].Values[value]);

            Choose(0, 0);
            // Choosing blue replaces red for the colour. With no size chosen yet, the add button
            // is not highlighted.
            Choose(0, 1);
            Assert.False(popup.IsAddToCartButtonHighlighted);
            // Choosing size M completes the choice and highlights the button.
            Choose(1, 1);
            Assert.True(popup.IsAddToCartButtonHighlighted);
            // This adds blue M as a line of 1, and the delay lets the asynchronous add finish.
            popup.AddOneItemToCart();
            await Task.Delay(200);
            // Red M is a different choice, so its two adds build a second line of 2.
            Choose(0, 0);
            popup.AddOneItemToCart();
            await Task.Delay(200);
            popup.AddOneItemToCart();
            await Task.Delay(200);
            // Blue M is chosen again, but lines of 1 and 2 already take the whole stock of 3, so
            // this add changes nothing.
            Choose(0, 1);
            popup.AddOneItemToCart();
            await Task.Delay(200);

            Assert.Equal(new[] { "blue M 1", "red M 2" },
                cart.Items.Select(i => string.Join(" ", i.SelectedModifications.Select(m => m.Value.Key)) + " " + i.Qty));
            // The lines share the product's stock, so nothing more can be added.
            Assert.False(popup.CanAddToCart);

            // The first line holds a single step, so removing one takes that line away.
            popup.RemoveOneItemFromCart();
            await Task.Delay(200);
            // The removal applies to the blue M choice selected last, leaving only red M.
            Assert.Equal(new[] { "red M 2" },
                cart.Items.Select(i => string.Join(" ", i.SelectedModifications.Select(m => m.Value.Key)) + " " + i.Qty));
        }
    }
}
