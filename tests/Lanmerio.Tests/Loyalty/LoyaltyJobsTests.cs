/*
 * Runs end-to-end loyalty flows on a started app. Touch commands such as tap, type, back and home
 * drive each step. Each screen is checked by waiting for a text to appear in the view dump and
 * then asserting on the dump that was returned. The values asserted come from the account the
 * started app signs in to.
 */
using System;
using System.Globalization;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Loyalty
{
    /// <summary>Loyalty jobs, each in an app started as the host starts it and signed in as the known account (1250 points).</summary>
    [Collection(AppCollection.Name)]
    public sealed class LoyaltyJobsTests : System.IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each flow gets its own
        /// started app and starts again from sign-in.
        /// </summary>
        private readonly StartedApp _app = new();

        public LoyaltyJobsTests()
        {
            // Signs in and gets past the tooltip tour before any test runs, so each test starts
            // from the home screen after the tour.
            _app.SignInPastTheTour();
        }

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheLoyaltyTabShowsTheCardAndGivesPointsToCharityWithinTheBalance()
        {
            _app.Touch("tap cashback_tabbar_item");
            // Waiting on the balance text confirms the loyalty tab loaded with the programme rules
            // link.
            Assert.Contains("Правила программы лояльности", _app.WaitForText("\"1250,00\""));

            _app.Touch("tap pointsButton");
            Assert.Contains("Родным и друзьям", _app.WaitForText("balance TextView \"1250,00\""));

            // 5000 is more than the 1250 balance, so the insufficient-points error shows under the
            // field.
            _app.Touch("tap charity_option", "type outlinedTextInput_inputEditText 5000");
            Assert.Contains("У вас недостаточно баллов", _app.WaitForText("outlinedTextInput_error"));

            _app.Touch("type outlinedTextInput_inputEditText 100", "tap transfer_button", "tap android:button1");
            // Giving 100 of 1250 leaves 1150, which the success message states.
            Assert.Contains("У вас осталось 1150 баллов", _app.WaitForText("Перевод выполнен успешно"));

            _app.Touch("back");
            // Going back from the success screen returns to the loyalty tab, not to the transfer
            // form.
            Assert.DoesNotContain("transfer_button", _app.WaitForText("Правила программы лояльности"));

            _app.Touch("back", "tap profile_tabbar_item", "tap purchaseView");
            // The transfer appears in the purchase history as a -100 row; the regex requires the
            // name and the total on adjacent lines of the dump.
            Assert.Matches("name TextView \"Перевод баллов\" Visible\\n +purchaseTotal TextView \"-100\"", _app.WaitForText("\"-100\""));
        }

        [Fact]
        public void TheCardCodeOpensTheCardDetailsWhereTheCardIsBlocked()
        {
            _app.Touch("tap cashback_tabbar_item");
            _app.WaitForText("\"1250,00\"");

            _app.Touch("tap 2775000000000017");
            // The card details show the number in groups of four.
            Assert.Contains("card_number TextView \"2775 0000 0000 0017\"", _app.WaitForText("Преимущества вашей карты"));

            _app.Touch("tap advantages_button");
            _app.WaitForText("block_card_button");
            // The last tap confirms the dialog through its positive button.
            _app.Touch("tap block_card_button", "tap block_button", "tap android:button1");
            Assert.Contains("Ваша карта успешно заблокирована.", _app.WaitForText("Ваша карта успешно заблокирована."));
        }

        [Fact]
        public void TheMaintenanceScreenShowsTheCardCode()
        {
            // Puts the backend into maintenance through the test control route; the card code
            // button must still be reachable from there.
            _app.Control("/_test/maintenance/4");
            _app.Touch("home 2");
            _app.WaitForText("btn_qrCode");

            _app.Touch("tap btn_qrCode");
            Assert.Contains("card_number TextView \"2775 0000 0000 0017\"", _app.WaitForText("Номер вашей карты лояльности"));
        }

        [Fact]
        public void TheBurningPointsNoteOpensThePointsExpiration()
        {
            // The expected date is today plus 30 days, formatted with the ru-RU month-day pattern,
            // the same form the note uses.
            var burnsOn = DateTime.Today.AddDays(30).ToString("M", new CultureInfo("ru-RU"));
            _app.Touch("tap cashback_tabbar_item");
            _app.WaitForText("Потратьте 125 баллов до " + burnsOn);

            _app.Touch("tap \"Потратьте 125\"");
            var expiration = _app.WaitForText("Срок действия баллов");
            // Compared ignoring case, so the month name's capitalisation on this screen does not
            // matter.
            Assert.Contains($"\"{burnsOn}\"", expiration, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("\"125,00\"", expiration);
        }

        [Fact]
        public void AnotherPlasticCardIsAttachedInPlaceOfTheCard()
        {
            _app.Touch("tap cashback_tabbar_item", "tap navigationAddCard");
            _app.WaitForText("Добавить новую карту");

            _app.Touch("tap new_card_button");
            _app.WaitForText("Укажите данные карты");
            // A 13-digit number with its CVC is accepted; the later test shows that 12 digits is
            // refused.
            _app.Touch("type card_number_input 2775000000031", "type card_cvc_input 123", "tap sign_up_button");
            Assert.Contains("Все ваши баллы успешно перенесены", _app.WaitForText("Отлично, ваша новая карта готова!"));

            _app.Touch("tap button");
            // Closing the success screen lands on home with no dialog open.
            Assert.Contains("MainActivity, 0 dialog(s) up", _app.WaitForText("home_root"));
        }

        [Fact]
        public void ThePurchaseHistoryListsThePurchaseAndItsDetails()
        {
            _app.Touch("tap profile_tabbar_item", "tap purchaseView");
            // The history lists the earlier points transfer alongside the purchase whose total is
            // waited on.
            Assert.Contains("Перевод баллов", _app.WaitForText("1 534,50 ₽"));

            _app.Touch("tap name 2");
            var details = _app.WaitForText("Москва, ул. Тверская, 1");
            Assert.Contains("Начислено баллов: +15,00", details);
            Assert.Contains("20 ноября 2026, 18:30", details);
        }

        [Fact]
        public void TheSocialStatusSheetAndTheLanmerioPayBalanceOpenFromTheProfile()
        {
            _app.Touch("tap profile_tabbar_item", "tap socialStatusView");
            Assert.Contains("Подтвердите социальный статус в магазине", _app.WaitForText("social_status_web_view"));

            _app.Touch("tap button_title", "tap lanmerioPayView");
            // The pay balance is shown with a dot as the separator, unlike the comma in point
            // balances.
            Assert.Contains("350.75 ₽", _app.WaitForText("info_label"));
        }

        [Fact]
        public void PointsGivenToAPhoneOutsideTheProgrammeAreRefusedUnderThePhone()
        {
            _app.Touch("tap cashback_tabbar_item", "tap pointsButton", "tap \"Родным и друзьям\"",
                "type outlinedTextInput_inputEditText 1 9990000099", "type outlinedTextInput_inputEditText 2 100",
                "tap transfer_button", "tap android:button1");
            // The refusal comes back after confirming, as an error under the input field.
            Assert.Contains("outlinedTextInput_error TextView \"Получатель не участвует в программе лояльности\" Visible",
                _app.WaitForText("outlinedTextInput_error TextView \"Получатель"));
        }

        [Fact]
        public void APlasticCardNumberShortOfThirteenDigitsIsRefusedOnceTheFieldIsLeft()
        {
            // Twelve digits is one short of the required 13, so sign-up is refused with a field
            // error.
            _app.Touch("tap cashback_tabbar_item", "tap navigationAddCard", "tap new_card_button",
                "type card_number_input 277500000003", "type card_cvc_input 123", "tap sign_up_button");
            Assert.Contains("card_number_input_layout TextInputLayout (error \"Номер карты должен содержать 13 цифр\")",
                _app.WaitForText("Номер карты должен содержать 13 цифр"));
        }

        [Fact]
        public void BlockingTheCardForANewVirtualOneKeepsThePoints()
        {
            _app.Touch("tap cashback_tabbar_item");
            _app.WaitForText("\"1250,00\"");
            _app.Touch("tap 2775000000000017", "tap advantages_button");
            _app.WaitForText("block_card_button");

            // Picks block-and-create-new, confirms, answers no to the follow-up question, confirms
            // again, then ticks both consent boxes before signing up.
            _app.Touch("tap block_card_button", "tap \"Заблокировать и создать новую\"", "tap android:button1", "tap Нет", "tap android:button1",
                "tap sign_up_loyalty_check", "tap sign_up_personal_data_check", "tap sign_up_button");
            Assert.Contains("Поздравляем!", _app.WaitForText("proceedButton"));

            _app.Touch("tap proceedButton", "tap cancelButton", "tap cashback_tabbar_item");
            var card = _app.WaitForText("\"1250,00\"");
            // The 1250 balance carries over, while the old card number is gone from the tab.
            Assert.DoesNotContain("\"2775000000000017", card);
        }
    }
}
