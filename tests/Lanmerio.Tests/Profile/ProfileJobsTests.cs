using Android.App;
using Android.Views;
using Android.Widget;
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
            // Home's onboarding and its card tour come first, as a person sees them.
            _app.SignIn();
            _app.WaitForText("onboardings_button");
            _app.Touch("tap onboardings_button");
            _app.WaitForText("tooltip_skip");
            _app.Touch("tap tooltip_skip", "tap profile_tabbar_item");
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
            _app.WaitForText("У вас нет сохраненных");

            _app.Touch("back", "tap userGiftCardsView", "tap check_balance_button",
                "type gift_card_balance_number 1234567890123456789", "type gift_card_balance_pin 9999", "tap gift_card_balance_check_button");
            Assert.Contains("\"Карта не найдена или неверный PIN\" Visible", _app.WaitForText("неверный PIN\" Visible"));

            _app.Touch("type gift_card_balance_pin 1234", "tap gift_card_balance_check_button");
            Assert.Contains("Остаток на карте: 1000,00 ₽", _app.WaitForText("Остаток на карте: 1000"));
        }

        [Fact]
        public void PersonalDataTakesAValidEmailOnlyAndOpensTheSubscriptions()
        {
            _app.Touch("tap userDataView");
            Assert.Contains("\"14.05.1990\"", _app.WaitForText("\"anna@example.org\""));

            TypeEmail("anna@");
            Assert.False(SaveEnabled());
            TypeEmail("anna@example.com");
            Assert.True(SaveEnabled());

            _app.Touch("tap card_subscription");
            Assert.Contains("subscriptions_list RecyclerView Visible", _app.WaitForText("Настройка уведомлений"));
        }

        [Fact]
        public void DeletingTheAccountEndsTheSession()
        {
            _app.Touch("tap userDataView", "tap delete_profile_button");
            _app.WaitForText("Вы уверены, что хотите удалить аккаунт?");
            _app.Touch("tap android:button1");
            _app.WaitForText("auth_or_register_sign_button");
        }

        private void TypeEmail(string text) => _app.OnMain(() =>
        {
            var field = AndroidHost.CurrentActivity.Window.DecorView.FindViewById(Resource.Id.email_field);
            field.FindViewById<TextView>(Resource.Id.default_textinputedittext).Type(text);
            return true;
        });

        private bool SaveEnabled() => _app.OnMain(() =>
            AndroidHost.CurrentActivity.Window.DecorView.FindViewById<View>(Resource.Id.save_changes_button).Enabled);
    }
}
