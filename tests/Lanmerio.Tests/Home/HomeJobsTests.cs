/*
 * Runs UI journeys on the home screen, each in its own StartedApp that is disposed at the end of
 * the test. Every test first signs in past the tour. It then drives the app with Touch commands
 * and checks the text dumps returned by WaitForText or by Touch("screen"). WaitForScreen waits for
 * a fragment given by its full class name.
 */
using System.Text.RegularExpressions;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Tests.Home
{
    /// <summary>Home, the tab bar, promotions, my offers, streams and the New Year game, each in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class HomeJobsTests
    {
        [Fact]
        public void AProductPutInTheCartFromHomeCountsOnTheCartTabAndTheSearchBarOpensSearch()
        {
            using var app = new StartedApp();
            app.SignInPastTheTour();
            // Presses the first product's increase button once, which puts one unit in the cart.
            app.Touch("tap increaseButton 1");

            // Waits until the cart total appears, so the tab bar assertions below do not run
            // before the cart has updated.
            var screen = app.WaitForText("\"90 ₽\"");
            // The indented lines must follow in this order: the basket tab with the total "90 ₽"
            // and then a count of 1.
            Assert.Matches(new Regex("basket_tabbar_item FrameLayout Visible\\n +- TextView \"90 ₽\" Visible\\n +- TextView \"1\" Visible"), screen);
            // The cashback tab also shows a count of 1.
            Assert.Matches(new Regex("cashback_tabbar_item FrameLayout Visible\\n +- TextView \"Кешбэк\" Visible\\n +- TextView \"1\" Visible"), screen);

            app.Touch("tap search_bar");
            Assert.NotNull(app.WaitForScreen<Fragment>("Lanmerio.Android.Catalog.Search.SearchProductsResultFragment"));
            Assert.Contains("catalogSearchView SearchView Visible", app.Touch("screen"));
        }

        [Fact]
        public void SalesAndNewsOpenAPromotionMyOffersListTheOfferAndACategorysPopUpOpensItsProducts()
        {
            using var app = new StartedApp();
            app.SignInPastTheTour();
            // A quoted argument taps an element by its text instead of by its id.
            app.Touch("tap sales_and_news_card", "tap \"Новогодние подарки\"");
            Assert.Contains("Подарочные наборы к празднику со скидкой 15%\") Visible", app.WaitForText("toolbar_title TextView \"Новогодние подарки\""));

            // Goes back twice from the promotion before opening the suggestion card.
            app.Touch("back", "back", "tap suggestion_card");
            var offers = app.WaitForText("Ваша скидка 10% на фрукты");
            Assert.Contains("txtBannerName TextView \"Ваша скидка 10% на фрукты\"", offers);
            Assert.Contains("txtBannerDate TextView \"с 01.12.2026 до 01.02.2027\"", offers);
            // The empty-state text must be absent, so the offer list actually loaded.
            Assert.DoesNotContain("Предложений пока нет", app.Touch("screen"));

            // Opens the fourth category in the catalog and taps its promotion image, which should
            // open that category's products.
            app.Touch("tap catalog_tabbar_item", "tap icon 4", "tap ivPromotion");
            Assert.NotNull(app.WaitForScreen<Fragment>("Lanmerio.Android.Catalog.CatalogProductsFragment"));
            Assert.Contains("Яблоки Гала", app.WaitForText("Яблоки Гала"));
        }

        [Fact]
        public void TheStreamsBannerListsTheStreamsAndOneOpens()
        {
            using var app = new StartedApp();
            app.SignInPastTheTour();
            app.Touch("tap image 2");
            Assert.Contains("tvBlockTitle TextView \"Уже в эфире\"", app.WaitForText("Уже в эфире"));

            app.Touch("tap streamImage 1");
            Assert.NotNull(app.WaitForScreen<Fragment>("Lanmerio.Android.Streams.StreamFragment"));
            var stream = app.WaitForText("Прямой эфир");
            Assert.Contains("html \"Прямой эфир\")", stream);
            Assert.Contains("stream_content View Visible", stream);
            // The error overlay is Gone while the stream content is visible, so the stream loaded
            // without error.
            Assert.Contains("content_error FrameLayout Gone", stream);
        }

        [Fact]
        public void HomesLastOrderIsRepeatedIntoTheCart()
        {
            using var app = new StartedApp();
            app.SignInPastTheTour();
            // Waits for the order card first, because the repeat button can only be tapped once
            // the card is on screen.
            app.WaitForText("home_orders_card CardView Visible");
            app.Touch("tap order_repeat_button");
            Assert.Contains("cart_item_title TextView \"Сыр Российский 45%\" Visible", app.WaitForText("cart_item_title"));
        }

        [Fact]
        public void HomesLastOrderCardShowsTheCarPickupOrderAndAsksIfTheShopperIsThere()
        {
            using var app = new StartedApp();
            app.SignInPastTheTour();
            var card = app.WaitForText("orders_store TextView");
            Assert.Contains("numberTextView TextView \"Заказ №100005\" Visible", card);
            Assert.Contains("orders_store TextView \"Ланмерио Южный\" Visible", card);

            // Tapping the ready button on the car pickup order should ask whether the shopper is
            // in the pickup zone.
            app.Touch("tap orders_ready_button");
            Assert.Contains("yes_button MaterialButton \"Да, я уже тут\" Visible", app.WaitForText("Вы в зоне выдачи?"));
        }

        [Fact]
        public void TheSantaPopUpOfTheNewYearGameOpensTheGame()
        {
            // Unlike the other tests, this one starts the app through After with the game path.
            using var app = StartedApp.After("/_test/game/true");
            app.SignInPastTheTour();
            app.Touch("tap congratulationAnimationView");

            Assert.NotNull(app.WaitForScreen<Fragment>("Lanmerio.Android.NewYearGame.NewYearGameFragment"));
            // The web view's URL must carry a token made of word characters, and the page text
            // must start with the game's title.
            Assert.Matches("new_year_game_web_view WebView \\(url \"https://game.example.org/new-year\\?token=\\w+\" html \"Новогодняя игра", app.WaitForText("game.example.org"));
        }
    }
}
