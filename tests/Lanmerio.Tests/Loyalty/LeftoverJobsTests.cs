using Google.Android.Material.BottomNavigation;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;
using Resource = Lanmerio.Android.Resource;

namespace Lanmerio.Tests.Loyalty
{
    /// <summary>Jobs of the sign-in, loyalty and catalogue screens, each in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class LeftoverJobsTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void ANewPhoneFromSignInIsOfferedRegistrationNotTheCode()
        {
            _app.Touch("tap auth_or_register_sign_button", "type inputEditText 9990000002", "tap getPinButton");
            _app.Touch("type et_pin_entry " + _app.Pin("79990000002"));
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Authorization.PhoneNotFoundFragment"));

            var screen = _app.WaitForText("register_button");
            Assert.Contains("register_button Button \"Регистрация с этим номером\" Visible", screen);
            Assert.Contains("receive_sms_button Button \"Получить код\" Gone", screen);
        }

        [Fact]
        public void TheLoyaltyTabOpenedBeforeHomesTourShowsTheTourThere()
        {
            _app.SignIn();
            var home = _app.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment");

            // Chosen as soon as home is up, before home's popups cover the tab bar.
            _app.OnMain(() => home.Activity.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view).SelectedItemId = Resource.Id.cashback_tabbar_item);

            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.LoyaltyProgram.LoyaltyTabFragment"));
            Assert.Contains("tooltip_header AppCompatTextView \"Ваша карта\" Visible", _app.WaitForText("tooltip_header"));
        }

        [Fact]
        public void ASizeAndColourChosenOnTheProductPageGoToTheCart()
        {
            _app.SignInPastTheTour();
            _app.Touch("tap catalog_tabbar_item", "tap icon 5", "tap category_title 1", "tap \"Футболка базовая\"");
            _app.WaitForText("modificationValueHolder");

            _app.Touch("tap modificationValueHolder 2", "tap modificationValueHolder 4", "tap productAddToCartButton");
            Assert.Contains("productAddToCartButton MaterialButton \"В корзине 1 шт.\"", _app.WaitForText("В корзине 1 шт."));

            _app.Touch("tap basket_tabbar_item");
            var cart = _app.WaitForText("modNameView");
            Assert.Contains("cart_item_title TextView \"Футболка базовая\" Visible", cart);
            Assert.Contains("modNameView TextView \"Размер: \" Visible", cart);
            Assert.Contains("modValueView TextView \"Белый\" Visible", cart);
        }
    }
}
