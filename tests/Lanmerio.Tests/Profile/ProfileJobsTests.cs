/*
 * Drives the profile tab through touch commands. The constructor signs in past the tour and opens
 * that tab; xUnit builds a new instance for each test, so every test starts there in its own app.
 * Each test waits for a text before asserting on the returned screen text. Where the screen text
 * is not enough, it reads view state directly through OnMain, as with the save button's enabled
 * flag and the card cell's visibility.
 */
using Android.App;
using Android.Views;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;
using Resource = Lanmerio.Android.Resource;

namespace Lanmerio.Tests.Profile
{
    /// <summary>Profile jobs, each in an app started as the host starts it and signed in as the known account.</summary>
    [Collection(AppCollection.Name)]
    public sealed class ProfileJobsTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public ProfileJobsTests()
        {
            _app.SignInPastTheTour();
            _app.Touch("tap profile_tabbar_item");
        }

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheProfileOpensTheSavedBankCardsAndChecksAGiftCard()
        {
            var profile = _app.WaitForText("userCardsView");
            Assert.Contains("\"Мои покупки\"", profile);
            Assert.Contains("\"Социальный Статус\"", profile);
            Assert.Contains("\"Мои карты\"", profile);

            _app.Touch("tap userCardsView");
            Assert.Contains("У вас нет сохраненных", _app.WaitForText("У вас нет сохраненных"));

            // Goes back to the profile, then checks a gift card balance with a wrong PIN first.
            _app.Touch("back", "tap userGiftCardsView", "tap check_balance_button",
                "type gift_card_balance_number 1234567890123456789", "type gift_card_balance_pin 9999", "tap gift_card_balance_check_button");
            Assert.Contains("\"Карта не найдена или неверный PIN\" Visible", _app.WaitForText("неверный PIN\" Visible"));

            // Only the PIN is retyped, so the card number typed earlier stays; PIN 1234 gives a
            // balance of 1000.
            _app.Touch("type gift_card_balance_pin 1234", "tap gift_card_balance_check_button");
            Assert.Contains("Остаток на карте: 1000,00 ₽", _app.WaitForText("Остаток на карте: 1000"));
        }

        [Fact]
        public void PersonalDataTakesAValidEmailOnlyAndOpensTheSubscriptions()
        {
            _app.Touch("tap userDataView");
            // The form is loaded once the saved e-mail shows, and the birth date comes from the
            // same profile.
            Assert.Contains("\"14.05.1990\"", _app.WaitForText("\"anna@example.org\""));

            // Field 5 of this kind holds the e-mail; an address that ends at the @ leaves saving
            // disabled.
            _app.Touch("type default_textinputedittext 5 anna@");
            Assert.False(SaveEnabled());
            _app.Touch("type default_textinputedittext 5 anna@example.com");
            Assert.True(SaveEnabled());
            _app.Touch("tap save_changes_button");
            // Saving a changed address ends on a message that points to the link in the letter.
            Assert.Contains("по ссылке в письме.\" Visible", _app.WaitForText("по ссылке в письме.\" Visible"));

            _app.Touch("tap card_subscription");
            var subscriptions = _app.WaitForText("subscription_title");
            Assert.Contains("subscription_title TextView \"СМС-сообщения\"", subscriptions);
            Assert.Contains("subscription_title TextView \"Push-уведомления\"", subscriptions);
            // No retry button means the subscriptions loaded without an error.
            Assert.DoesNotContain("retry_button", subscriptions);
        }

        [Fact]
        public void TheStoresAreListedFilteredSearchedAndShownInDetail()
        {
            _app.Touch("tap storeView");
            Assert.Contains("Ланмерио Южный", _app.WaitForText("Ланмерио Центральный"));
            // The distance label is not visible on the store list.
            Assert.DoesNotContain("cell_store_distance_label_view TextView Visible", _app.Touch("screen"));

            // The stand-in's Moscow stores (the default region's) are hypermarkets.
            var filtered = _app.Touch("tap store_fragment_filter", "tap supermarket_button", "tap apply_button", "screen");
            // Only the text after the [Screen] marker is searched, so no store row remains after
            // filtering to supermarkets.
            Assert.DoesNotContain("store_name", filtered.Substring(filtered.IndexOf("[Screen]")));

            _app.Touch("tap store_fragment_filter", "tap clear_button", "back");
            _app.WaitForText("Ланмерио Южный");
            _app.Touch("tap searchView", "type search_src_text Южный");
            Assert.DoesNotContain("Ланмерио Центральный", _app.WaitForText("fragment_list"));
            Assert.DoesNotContain("store_distance TextView Visible", _app.WaitForText("store_location"));
            // Tapping the one remaining row opens its details with the store's address.
            _app.Touch("tap store_name");
            Assert.Contains("store_details_address_text TextView \"Москва, Варшавское ш., 87\"", _app.WaitForText("store_details_name TextView \"Ланмерио Южный\""));
        }

        [Fact]
        public void DeletingTheAccountEndsTheSession()
        {
            _app.Touch("tap userDataView", "tap delete_profile_button");
            _app.WaitForText("Вы уверены, что хотите удалить аккаунт?");
            // button1 is the dialog's positive button; confirming files a deletion request.
            _app.Touch("tap android:button1");
            Assert.Contains("Ваше обращение CAS-", _app.WaitForText("зафиксировано"));
            Assert.DoesNotContain("\"anna@example.org\"", _app.Touch("screen"));
            _app.Touch("tap android:button1");
            // The sign-in button appears once the second dialog is closed, so the session has
            // ended.
            Assert.Contains("auth_or_register_sign_button", _app.WaitForText("auth_or_register_sign_button"));
        }

        [Fact]
        public void TheFavoritesOpenAgainWithTheProductAdded()
        {
            // Marks two products of one category as favorites, goes back twice and opens the
            // favorites from the profile.
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap favoriteButton 1", "tap favoriteButton 2", "back", "back",
                "tap profile_tabbar_item", "tap userFavoritesView");
            _app.WaitForText("productTitle TextView");
            // Reopening the favorites checks that they load again with the added product.
            _app.Touch("back", "tap userFavoritesView");
            var favorites = _app.WaitForText("productTitle TextView");
            Assert.Contains("productTitle TextView \"Молоко 3,2% 1 л\" Visible", favorites);
            // The discounted product shows its old price of 82,00.
            Assert.Contains("oldPrice TextView \"82,00\" Visible", favorites);
        }

        [Fact]
        public void ABankCardSavedOnTheCardPageIsListed()
        {
            _app.Touch("tap profile_tabbar_item", "tap \"Мои карты\"", "tap add_card_button_with");
            _app.WaitForText("Сохранить карту");

            _app.Touch("tap \"Сохранить карту\"");
            // The saved card is listed with a number that starts with 2200.
            Assert.Matches("item_title TextView \"2200[^\"]*\" Visible", _app.WaitForText("item_title"));
            Assert.DoesNotMatch("(У вас нет сохраненных|Карта удалена!).* Visible", _app.Touch("screen"));

            // Confirming the removal shows the cell's delete view in place of its content for a second.
            _app.Touch("tap deleteLayout", "tap Да");
            // Both visibilities are read in one main-thread call right after confirming, while the
            // delete view still covers the content.
            Assert.Equal((ViewStates.Visible, ViewStates.Invisible), _app.OnMain(() => (Cell(Resource.Id.deleteLayout), Cell(Resource.Id.item_constraintlayout))));
            Assert.Contains("У вас нет сохраненных", _app.WaitForText("У вас нет сохраненных"));
        }

        [Fact]
        public void TheGiftCardShopSellsACard()
        {
            _app.Touch("tap profile_tabbar_item", "tap \"Подарочные карты\"", "tap \"Купить карту\"");
            _app.WaitForText("Карта на 1000 ₽");

            _app.Touch("tap \"Купить карту\"");
            // The bought card comes back as a 19-digit number with PIN 1234 for 1000 ₽.
            Assert.Matches("html \"Ваша подарочная картаНомер \\d{19}, PIN 1234, 1000 ₽\"", _app.WaitForText("Ваша подарочная карта"));
        }

        /// <summary>
        /// Reads a view's visibility by id in the current activity; callers run it inside OnMain.
        /// </summary>
        private static ViewStates Cell(int id) => AndroidHost.CurrentActivity.Window.DecorView.FindViewById<View>(id).Visibility;

        /// <summary>
        /// Tells whether the personal data save button is enabled, read on the main thread.
        /// </summary>
        private bool SaveEnabled() => _app.OnMain(() =>
            AndroidHost.CurrentActivity.Window.DecorView.FindViewById<View>(Resource.Id.save_changes_button).Enabled);
    }
}
