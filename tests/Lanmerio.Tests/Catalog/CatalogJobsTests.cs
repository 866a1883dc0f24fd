/*
 * Drives the started app through catalogue and cart journeys the way a user would, sending text
 * commands with Touch and reading back text dumps of the screen. xUnit makes a new instance for
 * each test, so each journey gets its own StartedApp, signed in past the tour by the constructor
 * and disposed afterwards. Assertions wait for a fragment of the dump through WaitForText or the
 * polling WaitFor. Shopper picks product titles out of the dump by their indentation, which tells
 * listed products apart from recommendation rows.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Catalog
{
    /// <summary>Catalogue jobs, each in an app started as the host starts it, signed in as the known account.</summary>
    [Collection(AppCollection.Name)]
    public sealed class CatalogJobsTests : IDisposable
    {
        private readonly StartedApp _app = new();

        public CatalogJobsTests() => _app.SignInPastTheTour();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheCataloguesListsOpenAndABrandFilterNarrowsACategory()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 2");
            // WaitForText returns the whole dump once the fragment appears, so this check also
            // proves the title's view id and its Visible state.
            Assert.Contains("toolbar_title TextView \"Суперцены\" Visible", _app.WaitForText("\"Суперцены\""));

            // Going back from that list returns to the catalogue, where icon 3 and its first
            // category list two products.
            _app.Touch("back", "tap icon 3", "tap category_title 1");
            // The predicate keeps ListedProducts polling until exactly two titles show, so a list
            // caught mid-load does not fail the check.
            Assert.Equal(new[] { "Молоко 3,2% 1 л", "Молоко 2,5% 0,9 л" }, _app.ListedProducts(rows => rows.Length == 2));

            // Choosing one brand in the filters and applying narrows the list to that brand's
            // single product.
            _app.Touch("tap filters_button", "tap Бренд", "tap Domik", "tap apply_button", "tap apply_button");
            Assert.Equal(new[] { "Молоко 2,5% 0,9 л" }, _app.ListedProducts(rows => rows.Length == 1));
        }

        [Fact]
        public void AProductShowsItsPageGoesToTheCartAndTakesAReview()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap \"Молоко 3,2% 1 л\"");
            var page = _app.WaitForText("Вкусное молоко, всегда свежее.");
            Assert.Contains("toolbar_title TextView \"Молоко 3,2% 1 л\" Visible", page);
            Assert.Contains("productDetailsBannerItemImage ImageView Visible", page);
            Assert.Contains("characteristicValueView TextView \"Prostokvashino\" Visible", page);
            // This product is in stock, so no wait-list button shows and the other-stores button
            // is Gone.
            Assert.DoesNotContain("subscribeProductButton AppCompatButton \"В лист ожидания\" Visible", page);
            Assert.Contains("availableShopsButton LinearLayout Gone", page);
            // A characteristic beyond the folded list must be absent from the dump until the list
            // is expanded.
            Assert.DoesNotContain("\"10 суток\"", page);

            // Expanding shows the hidden characteristic and flips the button's text; tapping again
            // folds it back.
            _app.Touch("tap allCharacteristicsButton");
            Assert.Contains("characteristicValueView TextView \"10 суток\" Visible", _app.WaitForText("allCharacteristicsButton TextView \"Свернуть\" Visible"));
            _app.Touch("tap allCharacteristicsButton");
            Assert.DoesNotContain("\"10 суток\"", _app.WaitForText("allCharacteristicsButton TextView \"Смотреть все\" Visible"));
            // The description tab hides the characteristics list and makes the expand button
            // Invisible rather than Gone.
            _app.Touch("tap Описание");
            var description = _app.WaitForText("characteristicList RecyclerView Gone");
            Assert.Contains("descriptionLabel TextView \"Пастеризованное молоко из Подмосковья.\" Visible", description);
            Assert.Contains("allCharacteristicsButton TextView \"Смотреть все\" Invisible", description);
            _app.Touch("tap Характеристики");
            _app.WaitForText("allCharacteristicsButton TextView \"Смотреть все\" Visible");

            // Adding from the product page turns the button into a cart counter showing one piece.
            _app.Touch("tap productAddToCartButton");
            Assert.Contains("productAddToCartButton MaterialButton \"В корзине 1 шт.\" Visible", _app.WaitForText("В корзине 1 шт."));

            // The review flow rates five stars, types a comment, ticks the terms box and sends.
            _app.Touch("tap \"Написать отзыв\"", "tap add_review_star 5", "type add_review_comment Беру каждую неделю, всегда свежее",
                "tap add_review_terms", "tap add_review_send");
            // The thank-you text appears among the Shown messages rather than in the screen dump,
            // so WaitFor polls for the last message that mentions a review.
            Assert.Contains("Спасибо за отзыв!", _app.WaitFor(() => _app.Shown.LastOrDefault(s => s.Contains("отзыв"))));

            // android:button1 is the positive button of an Android dialog. Reopening the product
            // then shows the new comment and a review count of three.
            _app.Touch("tap android:button1", "back", "tap \"Молоко 3,2% 1 л\"");
            Assert.Contains("smallRateReviewCountTextView TextView \"3 отзыва\"", _app.WaitForText("- TextView \"Беру каждую неделю, всегда свежее\" Visible"));

            // Three backs return to the catalogue. Icon 4 opens a screen with a close button,
            // which is tapped before reaching its second category.
            _app.Touch("back", "back", "back", "tap icon 4");
            _app.WaitForText("btnClose");
            _app.Touch("tap btnClose", "tap category_title 2", "tap \"Огурцы короткоплодные\"");
            // The cucumbers are out of stock, so the page offers an arrival notice and leaves the
            // expand button Invisible.
            var outOfStock = _app.WaitForText("toolbar_title TextView \"Огурцы короткоплодные\" Visible");
            Assert.Contains("notifyWhenGoodsArriveLabel TextView \"Сообщим о поступлении товара\" Visible", outOfStock);
            Assert.Contains("allCharacteristicsButton TextView \"Смотреть все\" Invisible", outOfStock);
        }

        [Fact]
        public void FavoritesAndTheWaitListListTheProductsAdded()
        {
            // Favouriting the first tile and later subscribing the out-of-stock cucumbers sets up
            // both profile lists.
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap favoriteButton 1", "back", "back",
                "tap icon 4");
            _app.WaitForText("btnClose");
            _app.Touch("tap btnClose", "tap category_title 2", "tap \"Огурцы короткоплодные\"", "tap subscribeProductButton");
            // The button now reading Отписаться marks the subscription as done.
            _app.WaitForText("\"Отписаться\"");

            _app.Touch("back", "tap profile_tabbar_item", "tap userFavoritesView");
            Assert.Contains("productTitle TextView \"Молоко 3,2% 1 л\" Visible", _app.WaitForText("productTitle TextView"));
            // Tapping the favourite control on the only favourite removes it, leaving the list's
            // empty state visible.
            _app.Touch("tap favoriteProduct 1");
            Assert.Contains("empty_container FrameLayout Visible", _app.WaitForText("empty_title_text"));
            _app.Touch("back", "tap userWaitListView");
            Assert.Contains("product_name TextView \"Огурцы короткоплодные\" Visible", _app.WaitForText("product_name TextView"));
        }

        [Fact]
        public void ThePriceCheckerFindsATypedBarcodesProduct()
        {
            // The price checker first asks for a store, and the store list must load without the
            // generic error text.
            _app.Touch("tap priceCheckerButton");
            var stores = _app.WaitForText("Ланмерио Центральный");
            Assert.DoesNotContain("Произошла ошибка", stores);
            Assert.Contains("save_button TextView \"Сохранить\" Visible", stores);
            _app.Touch("tap \"Ланмерио Центральный\"", "tap save_button", "tap enter_barcode_button");
            Assert.Contains("okButton Button \"Готово\" Visible", _app.WaitForText("okButton"));
            // The barcode typed by hand is matched to the milk, which is shown with its price as a
            // message rather than in the dump.
            _app.Touch("type textInputEditTextBarcode 4600000001001", "tap okButton");
            Assert.Contains("Молоко 3,2% 1 л | 89,90 ₽", _app.WaitFor(() => _app.Shown.LastOrDefault(s => s.Contains("89,90"))));
        }

        [Fact]
        public void ASizeAndColourChosenOnTheProductPageGoToTheCart()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 5", "tap category_title 1", "tap \"Футболка базовая\"");
            _app.WaitForText("modificationValueHolder");

            // The second and fourth value holders pick a size and a colour, and the cart line then
            // lists both.
            _app.Touch("tap modificationValueHolder 2", "tap modificationValueHolder 4", "tap productAddToCartButton");
            Assert.Contains("productAddToCartButton MaterialButton \"В корзине 1 шт.\"", _app.WaitForText("В корзине 1 шт."));

            _app.Touch("tap basket_tabbar_item");
            var cart = _app.WaitForText("modNameView");
            Assert.Contains("cart_item_title TextView \"Футболка базовая\" Visible", cart);
            // Each modification's name line must be followed directly by its value line at any
            // indentation, which the regex matches with a newline and spaces.
            Assert.Matches("modNameView TextView \"Размер: \" Visible\n +modValueView TextView \"M\" Visible", cart);
            Assert.Matches("modNameView TextView \"Цвет: \" Visible\n +modValueView TextView \"Белый\" Visible", cart);
        }

        [Fact]
        public void AProductsPhotoOpensFullScreen()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap \"Молоко 3,2% 1 л\"", "tap productDetailsBannerItemImage");
            var photo = _app.WaitForText("zoomable_image_pager");
            // The full-screen viewer opens as a dialog, so the dump reports one dialog up.
            Assert.Contains("1 dialog(s) up", photo);
            Assert.Contains("image_view PhotoView Visible", photo);
        }

        [Fact]
        public void TheProductPageRecommendsSimilarProductsAndThoseBoughtWithIt()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap \"Молоко 3,2% 1 л\"");
            // The wait is for the bought-with row's title; the similar-products row is checked in
            // the same dump.
            var page = _app.WaitForText("С этим товаром покупают");
            Assert.Contains("titleTextView TextView \"Похожие товары\" Visible", page);
            Assert.Contains("titleTextView TextView \"С этим товаром покупают\" Visible", page);

            // Tapping a product in a recommendation row opens its own page. The wait is itself the
            // check, since it looks for the same text the assertion does.
            _app.Touch("tap \"Молоко 2,5% 0,9 л\"");
            Assert.Contains("toolbar_title TextView \"Молоко 2,5% 0,9 л\" Visible", _app.WaitForText("toolbar_title TextView \"Молоко 2,5% 0,9 л\" Visible"));
        }

        [Fact]
        public void AProductListShowsItsProductsAloneAndAnEmptyOneItsMessage()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 2");
            // This list holds products, so its empty-state container is Gone.
            Assert.Contains("empty FrameLayout Gone", _app.WaitForText("title_text TextView"));

            _app.Touch("tap cashback_tabbar_item", "tap cashbackButton");
            // The cashback offers list has no products and shows its empty message instead.
            Assert.Contains("errorMessage TextView \"Скоро появятся новые предложения\" Visible", _app.WaitForText("Скоро появятся новые предложения"));
        }

        [Fact]
        public void TheCategorysBestSellersAreItsOwnProducts()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1");

            // Titles indented by exactly 34 spaces belong to the best-sellers row. The 24-space
            // pattern in ListedProducts needs title_text right after its spaces, so neither
            // pattern matches the other's lines.
            var hits = _app.WaitFor(() => Regex.Matches(_app.Touch("screen"), "^ {34}title_text TextView \"(.*)\"", RegexOptions.Multiline)
                .Select(m => m.Groups[1].Value).ToArray(), rows => rows.Length > 0);
            // The best sellers are the category's own two milks, in the same order as its list.
            Assert.Equal(new[] { "Молоко 3,2% 1 л", "Молоко 2,5% 0,9 л" }, hits);
        }

        [Fact]
        public void AProductOutOfStockInTheStoreNamesTheStoresHoldingIt()
        {
            // Switching pickup to a store that lacks these products makes their tiles name the
            // stores that hold them.
            _app.Touch("tap basket_tabbar_item", "tap Самовывоз:", "tap \"Ланмерио Южный\"", "tap address_save_button");
            _app.WaitForText("Ланмерио Южный\" Visible");

            // The tile's label in Суперцены, in the best sellers row and in the list (the second one) lists those stores.
            _app.Touch("tap catalog_tabbar_item", "tap icon 2");
            _app.WaitForText("Есть в 2 магазинах");
            // The label opens a popup listing the stores with their quantities, here 12 pieces at
            // another store.
            _app.Touch("tap available_in_shop_label");
            Assert.Contains("qantityTextView TextView \"12 шт\" Visible", _app.WaitForText("Ланмерио Невский"));
            _app.Touch("tap bottomClosePopupButton", "back", "tap icon 3", "tap category_title 1");
            _app.WaitForText("Есть в 2 магазинах");
            _app.Touch("tap available_in_shop_label");
            Assert.Contains("qantityTextView TextView \"12 шт\" Visible", _app.WaitForText("Ланмерио Невский"));
            _app.Touch("tap bottomClosePopupButton", "tap available_in_shop_label 2");
            Assert.Contains("qantityTextView TextView \"12 шт\" Visible", _app.WaitForText("Ланмерио Невский"));

            // The product page itself shows the same label naming two stores.
            _app.Touch("tap bottomClosePopupButton", "tap \"Молоко 2,5% 0,9 л\"");
            Assert.Contains("availableInShopLabel TextView \"Есть в 2 магазинах\" Visible", _app.WaitForText("availableInShopLabel"));

            // Subscribing while the product is out of stock here, then switching back to a store
            // that has it, lets the wait-list item's counter be raised to two.
            _app.Touch("tap subscribeProductButton");
            _app.WaitForText("\"Отписаться\"");
            _app.Touch("back", "tap basket_tabbar_item", "tap Самовывоз:", "tap \"Ланмерио Центральный\"", "tap address_save_button");
            _app.WaitForText("Ланмерио Центральный\" Visible");
            _app.Touch("tap profile_tabbar_item", "tap userWaitListView", "tap actionClickableView", "tap increaseButton");
            Assert.Contains("itemCount TextView \"2 шт.\" Visible", _app.WaitForText("itemCount TextView \"2"));
        }
    }

    /// <summary>A shopper's ways through the started app that the catalogue and cart jobs share.</summary>
    internal static class Shopper
    {
        /// <summary>The products a category lists (not the recommendations row above them), once they are as expected.</summary>
        public static string[] ListedProducts(this StartedApp app, Func<string[], bool> expected) =>
            app.WaitFor(() => Regex.Matches(app.Touch("screen"), "^ {24}title_text TextView \"(.*)\"", RegexOptions.Multiline)
                .Select(m => m.Groups[1].Value).ToArray(), expected);

        /// <summary>The value once it is there (and as expected), or the last one after <see cref="StartedApp.Timeout"/>.</summary>
        public static T WaitFor<T>(this StartedApp app, Func<T> value, Func<T, bool> expected = null)
        {
            // The deadline is fixed once, so StartedApp.Timeout bounds the whole wait rather than
            // each read.
            var end = DateTime.UtcNow + StartedApp.Timeout;
            while (true)
            {
                var current = value();
                // && binds tighter than ||, so a non-null value that passes the check (or has no
                // check) returns at once. Past the deadline the last value returns as it is, even
                // if null or unexpected, so the caller's assertion reports what was actually seen.
                if (current != null && (expected == null || expected(current)) || DateTime.UtcNow > end)
                    return current;
                // Each miss sleeps 200 ms on the test thread before reading again.
                Thread.Sleep(200);
            }
        }
    }
}
