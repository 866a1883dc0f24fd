/*
 * Drives the catalogue search through touch commands in an app started for each test, signing in
 * past the tour first. Each step submits a query in search field 2 and waits for a text before
 * asserting on the screen text that the wait returns. One test goes through the result cases in
 * turn: nothing found, a product, a brand, and a product missing from the chosen store. The other
 * checks that a picked hint is kept in the search history.
 */
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Catalog
{
    /// <summary>The catalogue search, in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class SearchJobTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void AQueryTypedAndSubmittedShowsTheProductsFound()
        {
            _app.SignInPastTheTour();
            _app.Touch("tap catalog_tabbar_item", "tap search_view",
                "type search_src_text 2 Ыыы", "submit search_src_text 2");
            // A nonsense query ends on the "nothing found" text, with no product list drawn.
            Assert.DoesNotContain("ProductList", _app.WaitForText("Ничего не найдено."));

            // Later queries start by tapping SearchEditText, the field on the results page, not
            // search_view.
            _app.Touch("tap SearchEditText", "type search_src_text 2 Молоко", "submit search_src_text 2");
            var found = _app.WaitForText("Найдено 2 товаров");
            Assert.Contains("title_text TextView \"Молоко 3,2% 1 л\"", found);
            Assert.DoesNotContain("Ничего не найдено.", found);
            // When results are found the recommendations block stays hidden; it appears only in
            // the empty case further down.
            Assert.DoesNotContain("SearchResults_RecommendationsView", found);

            // A brand's products lie in several categories.
            _app.Touch("tap SearchEditText", "type search_src_text 2 Lanmerio", "submit search_src_text 2");
            var brand = _app.WaitForText("Яблоки Гала");
            Assert.Contains("title_text TextView \"Сыр Российский 45%\"", brand);
            Assert.Contains("title_text TextView \"Яблоки Гала\"", brand);

            _app.Touch("tap SearchEditText", "type search_src_text 2 Ыыы", "submit search_src_text 2");
            var empty = _app.WaitForText("Ничего не найдено.");
            Assert.Contains("SearchResults_RecommendationsView RecommendationsView Visible", empty);
            Assert.DoesNotContain("ProductList", empty);

            // A product out of stock in the store names the stores holding it.
            _app.Touch("tap basket_tabbar_item", "tap Самовывоз:", "tap \"Ланмерио Южный\"", "tap address_save_button");
            // Waiting until the store name is visible makes sure the pickup store is saved before
            // the next search.
            _app.WaitForText("Ланмерио Южный\" Visible");
            _app.Touch("tap catalog_tabbar_item", "tap SearchEditText", "type search_src_text 2 Молоко", "submit search_src_text 2");
            _app.WaitForText("Есть в 2 магазинах");
            _app.Touch("tap available_in_shop_label");
            // The store list opened from the label shows the quantity held at the other store.
            Assert.Contains("qantityTextView TextView \"12 шт\" Visible", _app.WaitForText("Ланмерио Невский"));
        }

        [Fact]
        public void AHintPickedOnTheResultsIsKeptInTheHistory()
        {
            _app.SignInPastTheTour();
            _app.Touch("tap catalog_tabbar_item", "tap search_view", "type search_src_text 2 Сыр", "submit search_src_text 2");
            _app.WaitForText("AutocompleteText_TextView TextView \"Сыр Российский 45%\" Visible");

            // Tapping the hint and then clearing the field returns to the history view.
            _app.Touch("tap AutocompleteText_TextView", "tap SearchClearImageView");
            Assert.Contains("itemTitle TextView \"Сыр Российский 45%\" Visible", _app.WaitForText("historyTitle TextView \"История\" Visible"));
        }
    }
}
