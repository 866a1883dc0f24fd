/*
 * Drives a started app through the cart, checkout, payment and order-history screens by sending it
 * touch commands and reading back the screen text it reports. Each test gets its own StartedApp,
 * which the constructor signs in past the tour and Dispose disposes, and the AppCollection
 * attribute keeps these tests from running in parallel with the other classes in that collection.
 * Touch takes commands such as tap by id or text, type into a field and back, and with "screen" it
 * returns the current text. WaitForText returns the text once it holds the given fragment.
 * Assertions match fragments of the form id, view type, quoted text and visibility, and the
 * orders, stores and cars they use come with the signed-in account.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Android.OS;
using DryIoc;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Tests.Catalog;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Cart
{
    /// <summary>Cart, checkout and order jobs, each in an app started as the host starts it, signed in as the known account.</summary>
    [Collection(AppCollection.Name)]
    public sealed class CartJobsTests : IDisposable
    {
        private readonly StartedApp _app = new();

        public CartJobsTests() => _app.SignInPastTheTour();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheCartTakesAProductChangesItsQuantityAndClears()
        {
            PutMilkInTheCart();
            // The plus button on the cart line raises the quantity from the one put in to two.
            _app.Touch("tap basket_tabbar_item", "tap cart_item_count_plus_button");
            Assert.Contains("cart_item_count TextView \"2 шт\" Visible", _app.WaitForText("\"2 шт\""));
            // While the line is in the cart, the empty-cart message must not be on screen.
            Assert.DoesNotContain("В вашей корзине пусто", _app.Touch("screen"));

            // Leaving for the home tab and coming back must keep the quantity at two, so it does
            // not live only in the cart screen.
            _app.Touch("tap home_tabbar_item", "tap basket_tabbar_item");
            Assert.Contains("cart_item_count TextView \"2 шт\" Visible", _app.WaitForText("\"2 шт\""));

            // android:button1 is Android's id for the positive button of an alert dialog, here the
            // confirmation the clear action opens.
            _app.Touch("tap toolbar_clear", "tap android:button1");
            // After clearing, the toolbar count reads (0) and the empty-cart message shows without
            // the checkout button.
            Assert.Contains("toolbar_item_count TextView \"(0)\" Visible", _app.WaitForText("\"(0)\""));
            Assert.DoesNotContain("Оформить заказ\" Visible", _app.WaitForText("В вашей корзине пусто\" Visible"));
            // The recommendations block goes away with the last item.
            Assert.DoesNotContain("cart_recommendations_items", _app.Touch("screen"));
        }

        [Fact]
        public void AStoreWithCarPickupChosenForTheCartOffersMyCars()
        {
            // The cart screen reads the cart's items on the main thread, so they change only there.
            var changedOffMain = 0;
            ((INotifyCollectionChanged)DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<Lanmerio.Common.Ecom.Cart.Cart>().Items).CollectionChanged +=
                (_, _) => changedOffMain += Looper.MainLooper.IsCurrentThread ? 0 : 1;
            _app.Touch("tap basket_tabbar_item", "tap Самовывоз:", "tap \"Ланмерио Южный\"", "tap address_save_button");
            _app.WaitForText("Ланмерио Южный\" Visible");
            // The store was chosen through the cart screen, and any change that made to the items
            // had to come on the main looper for the counter to stay at 0.
            Assert.Equal(0, changedOffMain);

            // With a store chosen that offers car pickup, My cars in the profile offers to add a
            // new car.
            _app.Touch("tap profile_tabbar_item", "tap \"Мои автомобили\"");
            Assert.Contains("add_new_car_button_text TextView \"Добавить новый автомобиль\" Visible", _app.WaitForText("Добавить новый автомобиль"));
        }

        [Fact]
        public void ACityChosenInTheAddressSheetShowsItsStores()
        {
            PutMilkInTheCart();
            // The city is changed from the pickup sheet, and the stores listed must follow it.
            _app.Touch("tap basket_tabbar_item", "tap Самовывоз:", "tap address_city_text", "tap Санкт-Петербург", "tap save_button");
            var sheet = _app.WaitForText("\"Санкт-Петербург, Невский пр., 100\"");
            // The sheet shows the new city, lists the Nevsky store address and no longer lists the
            // Moscow Tverskaya one.
            Assert.Contains("address_city_text TextView \"Санкт-Петербург\" Visible", sheet);
            Assert.DoesNotContain("Москва, ул. Тверская, 1", sheet);

            // The milk is not on sale there: confirming the cart's change closes the address sheet with the pop-up.
            _app.Touch("tap \"Ланмерио Невский\"", "tap address_save_button", "tap \"Подтвердить переход\"");
            // A count of no dialogs up and the missing save button mean that both the pop-up and
            // the address sheet have closed.
            Assert.DoesNotContain("address_save_button", _app.WaitForText("0 dialog(s) up"));
        }

        [Fact]
        public void CheckoutWithPointsAndPaymentOnReceiptPlacesTheOrder()
        {
            PutMilkInTheCart();
            // Switching points on shows that 44 of the account's 1250 points are available for
            // this cart.
            _app.Touch("tap basket_tabbar_item", "tap cart_next_step_container", "tap checkout_points_disabled");
            Assert.Contains("points_available_text TextView \"Доступно 44 из 1250\" Visible", _app.WaitForText("Доступно"));

            _app.Touch("tap \"Оплата при получении\"");
            // With payment on receipt, the total is the items' 89,90 less the 44 points: 89,90 −
            // 44 = 45,90.
            var checkout = _app.WaitForText("\"45,90 ₽\"");
            Assert.Contains("checkout_total_items_price TextView \"89,90 ₽\" Visible", checkout);
            Assert.Contains("checkout_total_price TextView \"45,90 ₽\" Visible", checkout);

            _app.Touch("tap checkout_payment_button");
            // The thanks screen shows an order that is not yet paid, its 45,90 total and the
            // chosen 10:00-12:00 slot after its date.
            var thanks = _app.WaitForText("Спасибо за заказ!");
            Assert.Contains("tvMessage TextView \"Спасибо за заказ!\" Visible", thanks);
            Assert.Contains("tvStatus TextView \"Не оплачен\" Visible", thanks);
            Assert.Contains("tvCaption2 TextView \"45,90 ₽\" Visible", thanks);
            Assert.Contains(", 10:00-12:00\" Visible", thanks);

            // The action button leads on to the screen with the loyalty card.
            _app.Touch("tap buttonAction");
            Assert.Contains("loyaltyCardView LoyaltyCardView Visible", _app.WaitForText("loyaltyCardView LoyaltyCardView Visible"));
        }

        [Fact]
        public void AnOnlinePaymentLeftUnfinishedShowsTheOrderNotPaid()
        {
            PutMilkInTheCart();
            _app.Touch("tap basket_tabbar_item", "tap cart_next_step_container", "tap \"Оплата онлайн\"", "tap checkout_payment_button");
            // Paying online opens the payment page in a web view at the backend's ecom payment
            // path.
            Assert.Contains("webView WebView (url \"https://mobile.retail.example/ecom/payment/", _app.WaitForText("webView WebView (url"));

            _app.Touch("back");
            // Backing out of the page without paying gives an order titled as not paid. Its number
            // varies from run to run, hence the pattern.
            Assert.Matches("title TextView \"Заказ №\\d+ не оплачен\" Visible", _app.WaitForText("не оплачен"));
        }

        [Fact]
        public void AnOrderPaidOnThePaymentPageShowsThePaymentResult()
        {
            PutMilkInTheCart();
            _app.Touch("tap basket_tabbar_item", "tap cart_next_step_container", "tap \"Оплата онлайн\"", "tap checkout_payment_button");
            // The payment page is ready once its pay button shows.
            _app.WaitForText("Оплатить\")");

            _app.Touch("tap Оплатить");
            var result = _app.WaitForText("Спасибо за заказ!");
            Assert.Contains("tvMessage TextView \"Спасибо за заказ!\" Visible", result);
            // Paying on the page gives a paid status on the thanks screen.
            Assert.Contains("tvStatus TextView \"Оплачен\" Visible", result);

            // A seeded unpaid order, paid from its details, reaches the result too.
            _app.Touch("tap buttonAction", "tap profile_tabbar_item", "tap userOrdersView", "tap №100004", "tap payButton");
            _app.WaitForText("Оплатить\")");
            _app.Touch("tap Оплатить");
            // This second result is awaited by its order number, because the first result screen
            // already showed the thanks text.
            result = _app.WaitForText("\"Заказ №100004\"");
            Assert.Contains("tvMessage TextView \"Спасибо за заказ!\" Visible", result);
            Assert.Contains("tvStatus TextView \"Оплачен\" Visible", result);
        }

        [Fact]
        public void AnOrdersDetailsListItsProductsAndRepeatingItFillsTheCart()
        {
            _app.Touch("tap profile_tabbar_item", "tap userOrdersView");
            // Order №100002 must be in the list rather than the no-orders message.
            Assert.DoesNotContain("Вы еще не оформляли заказы", _app.WaitForText("№100002"));
            _app.Touch("tap №100002");
            Assert.Contains("itemPosition_name TextView \"Сыр Российский 45%\" Visible", _app.WaitForText("itemPosition_name"));
            // The details of this order have no car information block.
            Assert.DoesNotContain("Информация об Авто", _app.Touch("screen"));

            // Repeating the order puts its cheese line back into the cart.
            _app.Touch("tap repeatButton");
            Assert.Contains("cart_item_title TextView \"Сыр Российский 45%\" Visible", _app.WaitForText("cart_item_title"));
        }

        [Fact]
        public void AnOrderIsCancelledWithAReason()
        {
            // The cancellation passes the confirmation, then the reason (changed my mind), then
            // proceed.
            _app.Touch("tap profile_tabbar_item", "tap userOrdersView", "tap №100004", "tap cancelButton",
                "tap button_ask_do_you_want_to_cancel_order_proceed", "tap Передумал", "tap proceed_button");
            Assert.Contains("status_text TextView \"Отменен\" Visible", _app.WaitForText("\"Отменен\""));
            // Besides the status on screen, the app must show a message that order №100004 is
            // cancelled. WaitFor takes the last shown message that mentions cancelling.
            Assert.Contains("Заказ №100004 отменен", _app.WaitFor(() => _app.Shown.LastOrDefault(s => s.Contains("отменен"))));
        }

        [Fact]
        public void CollectingAnOrderTellsTheStoreTheShopperIsThere()
        {
            _app.Touch("tap profile_tabbar_item", "tap userOrdersView");
            // Order №100002 can be collected, so its row offers the collect button.
            Assert.Contains("getOrdersButton MaterialButton \"Забрать заказ\" Visible", _app.WaitForText("№100002"));
            _app.Touch("tap №100002", "tap readyToReceiveButton");
            // Saying the shopper is ready opens the issuing-area sheet with the store's name.
            Assert.Contains("issuing_area_store_name TextView \"Ланмерио Центральный\" Visible", _app.WaitForText("issuing_area_store_name"));

            _app.Touch("tap issuing_area_ok_button");
            // Confirming that sheet ends on the already-bringing screen.
            Assert.Contains("already_bringing_title TextView \"Уже несём!\" Visible", _app.WaitForText("Уже несём!"));
        }

        [Fact]
        public void ADeliverySlotChosenOnItsSheetShowsAtCheckout()
        {
            PutMilkInTheCart();
            _app.Touch("tap basket_tabbar_item", "tap cart_next_step_container", "tap checkout_select_delivery_button");
            // The slot sheet opens with its receiving-time header and the save-time button.
            Assert.Contains("tvTimeHeader TextView \"Время получения\" Visible", _app.WaitForText("Сохранить выбранное время"));

            _app.Touch("tap tvMonthDay 2", "tap tvTime 2", "tap btnSave");
            // The date on the button depends on today, so it is matched as day number and month
            // word, followed by the 18:00-20:00 slot picked on the sheet.
            Assert.Matches("checkout_select_delivery_button Button \"\\d+ \\w+ 18:00-20:00\" Visible", _app.WaitForText("18:00-20:00\" Visible"));
        }

        [Fact]
        public void ACarAddedInMyCarsIsChosenForACarOrderThatIsCollected()
        {
            // A store with car pickup is chosen first, so the order can be collected by car.
            _app.Touch("tap basket_tabbar_item", "tap Самовывоз:", "tap \"Ланмерио Южный\"", "tap address_save_button");
            _app.WaitForText("Ланмерио Южный\" Visible");
            _app.Touch("tap profile_tabbar_item", "tap \"Мои автомобили\"", "tap \"Добавить новый автомобиль\"",
                "type add_car_number А123ВС77", "type add_car_color Белый", "type add_car_brand Лада", "tap add_car_save_button");
            // The new car shows in My cars by its colour and brand.
            Assert.Contains("car_description TextView \"Белый Лада\" Visible", _app.WaitForText("Белый Лада"));

            _app.Touch("back", "tap userOrdersView", "tap №100005", "tap readyToReceiveButton", "tap default_car_cell", "tap А123ВС77");
            // In the readiness sheet of order №100005, the default-car cell opens the car list,
            // where the new car is picked. The one dialog still up is that sheet, now showing the
            // car.
            Assert.Contains("car_number TextView \"А123ВС77\" Visible", _app.WaitForText("1 dialog(s) up"));

            // A car picked there becomes the account's default: the sheet opened again shows it.
            _app.Touch("tap default_car_cell", "tap А123ВС777", "back", "tap readyToReceiveButton");
            Assert.Contains("car_number TextView \"А123ВС777\" Visible", _app.WaitForText("\"А123ВС777\" Visible"));

            // Confirming with the chosen car ends on the already-bringing screen.
            _app.Touch("tap yes_button");
            Assert.Contains("already_bringing_title TextView \"Уже несём!\" Visible", _app.WaitForText("Уже несём!"));
        }

        [Fact]
        public void DeliveryToAnAddressIsChosenForTheCartWithItsFee()
        {
            // Milk 2,5% is held in Moscow and St Petersburg, so neither address changes the cart.
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap \"Молоко 2,5% 0,9 л\"", "tap productAddToCartButton");
            _app.WaitForText("В корзине 1 шт.");
            // Delivery is switched on from the pickup sheet, and typing Tverskaya into the address
            // field offers the Moscow address.
            _app.Touch("tap basket_tabbar_item", "tap Самовывоз:", "tap address_delivery_button", "tap address_input", "type address_input Тверская");
            Assert.Contains("save_button TextView \"Сохранить\" Visible", _app.WaitForText("\"Москва, ул. Тверская, 1\""));

            _app.Touch("tap \"Москва, ул. Тверская, 1\"", "tap save_button", "tap address_save_button");
            // Saving the address sets delivery for the cart, with a 199 ₽ fee.
            var cart = _app.WaitForText("\"199 ₽\"");
            Assert.Contains("TextView \"Москва, ул. Тверская, 1\" Visible", cart);
            Assert.Contains("cart_delivery_price TextView \"199 ₽\" Visible", cart);

            // Changing the address to Nevsky in St Petersburg changes the fee to 249 ₽.
            _app.Touch("tap \"Москва, ул. Тверская, 1\"", "tap address_input", "type address_input Невский", "tap \"Санкт-Петербург, Невский пр., 100\"", "tap save_button", "tap address_save_button");
            Assert.Contains("cart_delivery_price TextView \"249 ₽\" Visible", _app.WaitForText("\"249 ₽\""));
        }

        [Fact]
        public void ACartLineWithAnOldPriceTotalsToItsPrice()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap \"Молоко 2,5% 0,9 л\"", "tap productAddToCartButton");
            _app.WaitForText("В корзине 1 шт.");
            _app.Touch("tap basket_tabbar_item");

            var cart = _app.WaitForText("cart_total_final_price");
            // The cart shows the line's 7,50 ₽ off and a final price of 74,50 ₽.
            Assert.Contains("cart_total_discount TextView \"-7,50 ₽\" Visible", cart);
            Assert.Contains("cart_total_final_price TextView \"74,50 ₽\" Visible", cart);

            _app.Touch("tap cart_next_step_container");
            var checkout = _app.WaitForText("checkout_total_items_price");
            // At checkout the items are listed at the old price of 82,00 ₽ with the same 7,50 ₽
            // discount: 82,00 − 7,50 = 74,50, the cart's final price.
            Assert.Contains("checkout_total_items_price TextView \"82,00 ₽\" Visible", checkout);
            Assert.Contains("checkout_total_discount TextView \"-7,50 ₽\" Visible", checkout);
        }

        /// <summary>
        /// Opens the catalog, goes through "icon 3" and "category_title 1" to the 1 l milk with
        /// 3,2% fat and adds it. It then waits until the product card reports one in the cart, so
        /// later steps see the item.
        /// </summary>
        private void PutMilkInTheCart()
        {
            _app.Touch("tap catalog_tabbar_item", "tap icon 3", "tap category_title 1", "tap \"Молоко 3,2% 1 л\"", "tap productAddToCartButton");
            _app.WaitForText("В корзине 1 шт.");
        }
    }
}
