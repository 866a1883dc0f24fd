using System;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Cart
{
    /// <summary>Paying an order online on the payment page, in an app started as the host starts it, signed in as the known account.</summary>
    [Collection(AppCollection.Name)]
    public sealed class OnlinePaymentJobTests : IDisposable
    {
        private readonly StartedApp _app = new();

        public OnlinePaymentJobTests() => _app.SignInPastTheTour();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void AnOrderPaidOnThePaymentPageShowsThePaymentResult()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap \"Молоко 3,2% 1 л\"", "tap productAddToCartButton");
            _app.WaitForText("В корзине 1 шт.");
            _app.Touch("tap basket_tabbar_item", "tap cart_next_step_container", "tap \"Оплата онлайн\"", "tap checkout_payment_button");
            _app.WaitForText("Оплатить\")");

            _app.Touch("tap Оплатить");
            var result = _app.WaitForText("Спасибо за заказ!");
            Assert.Contains("tvMessage TextView \"Спасибо за заказ!\" Visible", result);
            Assert.Contains("tvStatus TextView \"Оплачен\" Visible", result);
        }
    }
}
