/*
 * Drives a started app through registration and account conflicts. Each test sends text commands
 * such as "tap id" and "type id text", and waits for screen text with WaitForText. Control sets
 * account state on the backend before a flow begins, and Pin returns the confirmation code sent to
 * a phone. SignUp fills the shared sign-up form, and the tests differ in how they reach it and
 * what they expect afterwards.
 */
using System.Linq;
using System.Threading;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.SignIn
{
    /// <summary>Registration and account conflict jobs, each in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class RegistrationJobTests : System.IDisposable
    {
        /// <summary>
        /// A new app is started for each test instance, and Dispose closes it.
        /// </summary>
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        /// <summary>
        /// Waits for the create-card button, then fills in the name and surname, picks the date of
        /// birth, gender and the given e-mail, ticks both consent checks and submits.
        /// </summary>
        private void SignUp(string email)
        {
            _app.WaitForText("create_virtual_card_button");
            _app.Touch("tap create_virtual_card_button", "type sign_up_first_name Иван", "type sign_up_last_name Петров");
            _app.Touch("tap sign_up_date_of_birth", "tap 2000", "tap Май", "tap 15", "tap bt_save");
            _app.Touch("tap sign_up_gender_male", $"type sign_up_email {email}", "tap sign_up_loyalty_check",
                "tap sign_up_personal_data_check", "tap sign_up_button");
        }

        [Fact]
        public void APhoneWithAnAccountButNoProfileRegistersFromSignInAndIsGreetedOnHome()
        {
            // Marks the phone's account as confirmed, which leads sign-in to the screen offering
            // registration.
            _app.Control("/_test/accounts/79991234567/phone-confirmed/true");
            // The phone is typed without its leading 7, while Pin takes the full number.
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9991234567", "tap getPinButton");
            _app.Touch($"type et_pin_entry {_app.Pin("79991234567")}");
            _app.WaitForText("register_button");
            _app.Touch("tap register_button");
            SignUp("ivan@example.org");
            Assert.Contains("Вы создали виртуальную карту", _app.WaitForText("Вы создали виртуальную карту"));

            // Taps the proceed and cancel buttons, then passes the tour before the greeting on the
            // home screen.
            _app.Touch("tap proceedButton", "tap cancelButton");
            _app.PastTheTour();

            Assert.Contains("continue_button Button \"Продолжить\"", _app.WaitForText("Копите баллы за каждую покупку."));
        }

        [Fact]
        public void SigningUpWithARegisteredEmailIsToldSo()
        {
            _app.Touch("tap auth_or_register_register_button", "type phone_input 9991234567", "tap receive_sms_button");
            _app.Touch($"type et_pin_entry {_app.Pin("79991234567")}");
            // Per the expected message below, this e-mail already belongs to a registered account.
            SignUp("anna@example.org");

            // Searches everything shown so far instead of the current screen, and fails if the
            // message has not appeared within StartedApp.Timeout.
            Assert.True(SpinWait.SpinUntil(() => _app.Shown.Any(s => s.Contains("Пользователь с таким e-mail уже существует")), StartedApp.Timeout));
        }

        [Fact]
        public void APhoneAccountThatNeedsAnEmailSignsInToTheRegisteredEmailAccount()
        {
            // Flags the phone's account as requiring an e-mail, which leads to the e-mail and
            // password sign-in form.
            _app.Control("/_test/accounts/79991234567/mail-required/true");
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9991234567", "tap getPinButton");
            _app.Touch($"type et_pin_entry {_app.Pin("79991234567")}");
            _app.WaitForText("emailTextBox");
            _app.Touch("type email anna@example.org", "type password Lanmerio-2026", "tap login");

            Assert.Contains("Вы успешно вошли в систему!", _app.WaitForText("Рады вас видеть!"));
        }

        [Fact]
        public void GoingToTheProfileAfterSigningUpShowsItsClientNumberAndSavesABankCard()
        {
            _app.Touch("tap auth_or_register_register_button", "type phone_input 9991234567", "tap receive_sms_button");
            _app.Touch($"type et_pin_entry {_app.Pin("79991234567")}");
            SignUp("ivan@example.org");
            _app.WaitForText("goToProfileButton");

            _app.Touch("tap goToProfileButton");
            var profile = _app.WaitForText("authorizedUserName");
            Assert.Contains("authorizedUserName TextView \"Иван Петров\" Visible", profile);
            // The client number must begin with a non-zero digit.
            Assert.Matches("muidTextView TextView \"Номер клиента: [1-9]", profile);

            _app.Touch("tap \"Мои карты\"", "tap add_card_button_with");
            _app.WaitForText("Сохранить карту");
            _app.Touch("tap \"Сохранить карту\"");
            // The saved card is listed with a title starting with 2200.
            Assert.Matches("item_title TextView \"2200[^\"]*\" Visible", _app.WaitForText("item_title"));
        }
    }
}
