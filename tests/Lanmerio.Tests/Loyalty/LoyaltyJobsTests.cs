using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Loyalty
{
    /// <summary>Loyalty jobs, each in an app started as the host starts it and signed in as the known account (1250 points).</summary>
    [Collection(AppCollection.Name)]
    public sealed class LoyaltyJobsTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public LoyaltyJobsTests()
        {
            // Home's onboarding and its card tour come first, as a person sees them.
            _app.SignIn();
            _app.WaitForText("onboardings_button");
            _app.Touch("tap onboardings_button");
            _app.WaitForText("tooltip_skip");
            _app.Touch("tap tooltip_skip");
        }

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheLoyaltyTabShowsTheCardAndGivesPointsToCharityWithinTheBalance()
        {
            _app.Touch("tap cashback_tabbar_item");
            Assert.Contains("Правила программы лояльности", _app.WaitForText("\"1250,00\""));

            _app.Touch("tap pointsButton");
            Assert.Contains("Родным и друзьям", _app.WaitForText("balance TextView \"1250,00\""));

            _app.Touch("tap charity_option", "type outlinedTextInput_inputEditText 5000");
            Assert.Contains("У вас недостаточно баллов", _app.WaitForText("outlinedTextInput_error"));

            _app.Touch("type outlinedTextInput_inputEditText 100", "tap transfer_button", "tap android:button1");
            Assert.Contains("У вас осталось 1150 баллов", _app.WaitForText("Перевод выполнен успешно"));
        }

        [Fact]
        public void AnotherPlasticCardIsAttachedInPlaceOfTheCard()
        {
            _app.Touch("tap cashback_tabbar_item", "tap navigationAddCard");
            _app.WaitForText("Добавить новую карту");

            _app.Touch("tap new_card_button");
            _app.WaitForText("Укажите данные карты");
            _app.Touch("type card_number_input 2775000000031", "type card_cvc_input 123", "tap sign_up_button");
            Assert.Contains("Все ваши баллы успешно перенесены", _app.WaitForText("Отлично, ваша новая карта готова!"));
        }

        [Fact]
        public void ThePurchaseHistoryListsThePurchaseAndItsDetails()
        {
            _app.Touch("tap profile_tabbar_item", "tap purchaseView");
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
            Assert.Contains("button_title MaterialButton \"Понятно\"", _app.WaitForText("toolbar_title_view"));

            _app.Touch("tap button_title", "tap lanmerioPayView");
            Assert.Contains("350.75 ₽", _app.WaitForText("info_label"));
        }
    }
}
