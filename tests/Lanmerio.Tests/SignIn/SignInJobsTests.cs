/*
 * Runs sign-in, registration, safe-entrance PIN, deep-link, push, developer-menu, guest, logout
 * and restart jobs against a freshly started app, as a person would drive it. Steps alternate
 * Touch lines with WaitForText or WaitForScreen, so each tap acts on a screen that has already
 * appeared. In a Touch line, "{pin}" becomes the last PIN the backend sent to the known account,
 * 79990000001. Other phones get their PIN from Pin, which polls the backend. The collection
 * attribute keeps these tests from running in parallel with one another.
 */
using System.Linq;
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
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own app and backend,
        /// and Dispose stops them afterwards.
        /// </summary>
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheKnownPhoneAndItsSmsPinReachHomeAfterAWrongPin()
        {
            // A wrong code is entered first so the error message can be checked before the real
            // PIN.
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9990000001", "tap getPinButton", "type et_pin_entry 0000");
            Assert.Contains("Неверный код. Попробуйте еще раз.", _app.WaitForText("Неверный код"));

            // This becomes the PIN the backend last sent to 79990000001.
            _app.Touch("type et_pin_entry {pin}");
            // After sign-in, two dialogs follow one another. Each is waited for before its button
            // is tapped.
            _app.WaitForText("close_button");
            _app.Touch("tap close_button");
            _app.WaitForText("cancelButton");
            _app.Touch("tap cancelButton");
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment"));
            // Home shows the known account's balance.
            Assert.Contains("1250,00", _app.WaitForText("1250,00"));
        }

        [Fact]
        public void ABlockedAccountIsToldSoAtSignIn()
        {
            // The control marks the account as blocked before sign-in. It takes the full number
            // with 7, while the phone field takes ten digits.
            _app.Control("/_test/accounts/79990000001/blocked/true");
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9990000001", "tap getPinButton", "type et_pin_entry {pin}");

            Assert.Contains("Ваш аккаунт заблокирован", _app.WaitForText("Аккаунт заблокирован"));
        }

        [Fact]
        public void RegisteringTheKnownPhoneLeadsToItsAccount()
        {
            // Registering a phone that already has an account leads to the already-registered
            // screen, not to the registration form.
            _app.Touch("tap auth_or_register_register_button", "type phone_input 9990000001", "tap receive_sms_button", "type et_pin_entry {pin}");
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Authorization.AlreadyRegisteredFragment"));
            Assert.Contains("Войти по +7 (999) 000-00-01", _app.WaitForText("Вы уже зарегистрированы"));

            _app.Touch("tap auth_button");

            Assert.Contains("Вы успешно вошли в приложение.", _app.WaitForText("Вы успешно вошли в приложение."));
        }

        [Fact]
        public void ANewPhoneRegistersWithItsPlasticCard()
        {
            _app.Touch("tap auth_or_register_register_button", "type phone_input 9991234567", "tap receive_sms_button");
            // The new phone's PIN is read from the backend. Pin polls until one has been sent, or
            // falls back to "0000".
            _app.Touch($"type et_pin_entry {_app.Pin("79991234567")}", "tap activate_plastic_card_button");

            // The card number's scan icon opens the scanner; typing the number by hand closes it.
            _app.Touch("tap text_input_end_icon");
            // The scanner dialog must be resumed before its enterButton is tapped.
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.LoyaltyProgram.CardScannerDialogFragment"));
            _app.Touch("tap enterButton");

            _app.Touch("type sign_up_first_name Иван", "type sign_up_last_name Петров");
            // The date picker is set year, month, then day before saving.
            _app.Touch("tap sign_up_date_of_birth", "tap 2000", "tap Май", "tap 15", "tap bt_save");
            // The boxes are ticked first and the card typed last: its CVC still has the focus when the button is tapped.
            _app.Touch("tap sign_up_gender_male", "type sign_up_email ivan@example.org", "tap sign_up_loyalty_check", "tap sign_up_personal_data_check",
                "type sign_up_card_number 2775000000024", "type sign_up_card_cvc 123", "tap sign_up_button");

            Assert.Contains("Вы активировали пластиковую карту", _app.WaitForText("Вы активировали пластиковую карту"));
            // After the activation message, the next two dialogs are closed, and the home tour
            // must be passed before the card number is read.
            _app.Touch("tap proceedButton", "tap cancelButton");
            _app.PastTheTour();
            Assert.Contains("TextView \"2775000000024", _app.WaitForText("\"2775000000024"));
        }

        [Fact]
        public void APinOfferedAtSignInIsAskedAtTheNextStartWhichThenOpensTheLink()
        {
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9990000001", "tap getPinButton",
                "type et_pin_entry {pin}");
            _app.WaitForText("close_button");
            _app.Touch("tap close_button");
            _app.WaitForText("useButton");
            // Accepting the PIN offer asks for four digits, then for the same four again to
            // confirm.
            _app.Touch("tap useButton");
            _app.Touch("tap 1", "tap 2", "tap 3", "tap 4", "tap 1", "tap 2", "tap 3", "tap 4");
            Assert.Contains("PIN-код сохранен!", _app.WaitForText("PIN-код сохранен!"));
            _app.Touch("tap ОК");
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment"));

            // With the PIN on, the link first brings up the PIN screen, and only after the PIN
            // does it open store 2.
            _app.Touch("link lanmerio://store?id=2");
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.SafeEntrance.EnterPinCodeFragment"));
            _app.Touch("tap 1", "tap 2", "tap 3", "tap 4");

            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Profile.Stores.StoreDetailsFragment"));
            Assert.Contains("Москва, Варшавское ш., 87", _app.WaitForText("Москва, Варшавское ш., 87"));
        }

        [Fact]
        public void APushTapOpensItsLink()
        {
            // Plain sign-in is enough here because the check needs only the home screen, not the
            // tabs past the tour.
            _app.SignIn();
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment"));

            // The receiver is called on the main loop. It returns true only because OnMain needs a
            // result.
            _app.OnMain(() =>
            {
                var tap = new global::Android.Content.Intent();
                tap.PutExtra("messageUniqueKey", "push-1");
                tap.PutExtra("clickUrl", "https://mlnk.shop.example/store?id=1");
                // The intent carries the push key and the link the push opens. The receiver is
                // called directly, as if the notification had been tapped.
                new Lanmerio.Android.PushNotifications.NotificationIntentReceiver().OnReceive(global::Android.App.Application.Context, tap);
                return true;
            });

            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Profile.Stores.StoreDetailsFragment"));
            Assert.Contains("Москва, ул. Тверская, 1", _app.WaitForText("Москва, ул. Тверская, 1"));
        }

        [Fact]
        public void ThePinTurnedOnInTheProfileIsSaved()
        {
            _app.SignInPastTheTour();
            // Switching safe entrance on asks for the PIN twice and then a confirmation.
            _app.Touch("tap profile_tabbar_item", "tap userSafeEntranceView", "tap switcher_safe_entrance");
            _app.Touch("tap 1", "tap 2", "tap 3", "tap 4", "tap 1", "tap 2", "tap 3", "tap 4", "tap ОК");

            // The change-PIN row turning visible shows that the PIN was saved.
            var screen = _app.WaitForText("container_safe_entrance_change_pincode LinearLayout Visible");
            Assert.Contains("container_safe_entrance_change_pincode LinearLayout Visible", screen);
            // This host has no biometric hardware: neither a Touch ID offer nor the biometry switch.
            Assert.Contains("container_biometry LinearLayout Gone", screen);
            // Shown lists every dialog and snackbar printed so far, and none may be the Touch ID
            // offer.
            Assert.DoesNotContain(_app.Shown, shown => shown.StartsWith("Доступен Touch ID"));
        }

        [Fact]
        public void TenTapsOnTheVersionOpenTheDeveloperMenuWhoseLogsAreSent()
        {
            _app.SignInPastTheTour();
            _app.Touch("tap profile_tabbar_item");
            // Ten identical tap lines are run one after another.
            _app.Touch(Enumerable.Repeat("tap versionTextView", 10).ToArray());
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.DeveloperMenu.DevMenuFragment"));

            _app.Touch("tap Логи", "tap sendLogButton");

            Assert.Contains("Логи успешно отправлены", _app.WaitForText("Логи успешно отправлены"));
        }

        [Fact]
        public void AnEnvironmentChosenInTheDeveloperMenuRestartsTheAppAgainstIt()
        {
            _app.SignInPastTheTour();
            _app.Touch("tap profile_tabbar_item");
            _app.Touch(Enumerable.Repeat("tap versionTextView", 10).ToArray());
            // Saving the Test environment makes the app restart itself against it. The host starts
            // it again on the same main loop, so the test goes on.
            _app.Touch("tap devEnvironmentSpinner", "tap Test", "tap saveButton");

            // The backend stand-in serves the production servers' paths only: the Test servers answer nothing.
            Assert.Contains("Упс! Что-то пошло не так.", _app.WaitForText("Упс! Что-то пошло не так."));
        }

        [Fact]
        public void AGuestSeesTheCatalogueAndIsAskedToSignInForTheProfile()
        {
            // A guest reaches the catalogue without signing in.
            _app.Touch("tap Смотреть каталог");
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Catalog.UnauthorizedCatalogFragment"));

            _app.Touch("tap Профиль");

            Assert.Contains("Пожалуйста, авторизуйтесь", _app.WaitForText("Пожалуйста, авторизуйтесь"));
        }

        [Fact]
        public void LoggingOutOfTheOtherDevicesThenOfThisOneReturnsToSignIn()
        {
            _app.SignInPastTheTour();
            // Logging out of other devices first confirms on screen but keeps this device signed
            // in.
            _app.Touch("tap profile_tabbar_item", "tap userDataView", "tap log_out_all_button");
            Assert.Contains("Сессии на других устройствах завершены", _app.WaitForText("Сессии на других устройствах завершены"));

            _app.Touch("tap log_out_button");

            // The screen is awaited by the sign-in button, and the same dump must hold the welcome
            // title.
            Assert.Contains("Добро пожаловать!", _app.WaitForText("auth_or_register_sign_button"));
        }

        [Fact]
        public void ANewPhoneFromSignInIsOfferedRegistrationNotTheCode()
        {
            // 9990000002 is not the known account, so its PIN is fetched for its own number.
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9990000002", "tap getPinButton");
            _app.Touch("type et_pin_entry " + _app.Pin("79990000002"));
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Authorization.PhoneNotFoundFragment"));

            var screen = _app.WaitForText("register_button");
            Assert.Contains("register_button Button \"Регистрация с этим номером\" Visible", screen);
            // The PIN request button is hidden, leaving registration as the only way on.
            Assert.Contains("receive_sms_button Button \"Получить код\" Gone", screen);
        }

        [Fact]
        public void APushWithAProductsLinkOpensTheProduct()
        {
            _app.SignInPastTheTour();
            // The push line carries a product link, whose code selects the milk product.
            _app.Touch("push https://mlnk.shop.example/product?code=milk-32");

            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Catalog.ProductDetailsFragment"));
            Assert.Contains("productTitleLabel TextView \"Молоко 3,2% 1 л\"", _app.WaitForText("productTitleLabel"));
        }

        [Fact]
        public void ASecondStartOnTheSameDataOpensTheTabsSignedIn()
        {
            _app.SignInPastTheTour();
            // The data folder is read before Dispose, because Dispose puts the saved environment
            // variables back.
            var dataDir = System.Environment.GetEnvironmentVariable("LANMERIO_DATA_DIR");
            _app.Dispose();

            // Again starts a new backend and app on the same folder, so the saved sign-in is read
            // back.
            using var again = StartedApp.Again(dataDir);

            // No touches are made: the second start opens home signed in on its own.
            Assert.NotNull(again.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment"));
            Assert.Contains("1250,00", again.WaitForText("1250,00"));
        }
    }
}
