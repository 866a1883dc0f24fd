using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Tests.SignIn
{
    /// <summary>Sign-in jobs, each in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class SignInJobsTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheKnownPhoneAndItsSmsPinReachHomeAfterAWrongPin()
        {
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9990000001", "tap getPinButton", "type et_pin_entry 0000");
            Assert.Contains("Неверный код. Попробуйте еще раз.", _app.WaitForText("Неверный код"));

            _app.Touch("type et_pin_entry {pin}", "tap close_button", "tap cancelButton");
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment"));
            Assert.Contains("1250,00", _app.WaitForText("1250,00"));
        }

        [Fact]
        public void TheKnownAccountSignsInByEmail()
        {
            _app.Touch("tap auth_or_register_sign_button", "tap loginByEmailButton", "type emailInput anna@example.org",
                "type passwordInput Lanmerio-2026", "tap loginButton");

            Assert.Contains("Вы успешно вошли в систему!", _app.WaitForText("Вы успешно вошли в систему!"));
        }

        [Fact]
        public void RegisteringTheKnownPhoneLeadsToItsAccount()
        {
            _app.Touch("tap auth_or_register_register_button", "type phone_input 9990000001", "tap receive_sms_button");

            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Authorization.AlreadyRegisteredFragment"));
            Assert.Contains("Войти по +7 (999) 000-00-01", _app.WaitForText("Вы уже зарегистрированы"));
        }

        [Fact]
        public void ANewPhoneRegistersWithItsPlasticCard()
        {
            _app.Touch("tap auth_or_register_register_button", "type phone_input 9991234567", "tap receive_sms_button");
            _app.Touch($"type et_pin_entry {_app.Pin("79991234567")}", "tap activate_plastic_card_button");

            // The card number's scan icon opens the scanner; typing the number by hand closes it.
            _app.Touch("tap text_input_end_icon");
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.LoyaltyProgram.CardScannerDialogFragment"));
            _app.Touch("tap enterButton");

            _app.Touch("type sign_up_first_name Иван", "type sign_up_last_name Петров");
            _app.Touch("tap sign_up_date_of_birth", "tap 2000", "tap Май", "tap 15", "tap bt_save");
            _app.Touch("tap sign_up_gender_male", "type sign_up_email ivan@example.org", "type sign_up_card_number 2775000000024",
                "type sign_up_card_cvc 123", "tap sign_up_loyalty_check", "tap sign_up_personal_data_check", "tap sign_up_button");

            Assert.Contains("Вы активировали пластиковую карту", _app.WaitForText("Вы активировали пластиковую карту"));
        }
    }
}
