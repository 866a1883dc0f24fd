/*
 * Starts a checkout view model against a fake backend and checks how the promo code and points
 * sections take turns. The backend answers the checkout data, segment, points and address requests
 * with the canned JSON below. A token and a profile are set only around Start and are cleared in a
 * finally block, so the sign-in does not outlast loading even if Start throws. After that the test
 * acts only on the view model: it opens sections and types point values, then reads its states and
 * value.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.Controls.Accordion;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Tests.Core;
using Newtonsoft.Json;
using Xunit;

namespace Lanmerio.Tests.Cart
{
    /// <summary>
    /// At checkout the promo code and the points payment exclude each other, and the points to pay
    /// with stay between nothing and what the loyalty service makes available.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class CheckoutPromoAndPointsTests
    {
        /// <summary>
        /// Every price here is in roubles with quantity 1, so only the amount differs between them.
        /// </summary>
        private static CheckoutPrice Price(decimal value) => new() { Value = value, Currency = "RUB", Quantity = 1 };

        // A pickup order of 1000 with one slot tomorrow, payable on the spot.
        private static readonly string Data = JsonConvert.SerializeObject(new CheckoutDto
        {
            Data = new CheckoutDataDto
            {
                UserAddresses = Array.Empty<UserAddress>(),
                ReceiveMethods = new[]
                {
                    new CheckoutReceiveMethod
                    {
                        // The one receive method costs nothing and has a single 10:00-12:00 slot
                        // on the day after DateTime.Today, read when this static field is set.
                        Id = 2, MethodId = 2, ServiceId = 12, Price = Price(0), Cost = Price(0),
                        PickupInfo = new TimeSlotsInfo
                        {
                            Dates = new[] { new CheckoutDate { Date = new DateTimeOffset(DateTime.Today.AddDays(1)), Times = new[] { new TimeSlot { Id = "1", From = "10:00", To = "12:00" } } } }
                        }
                    }
                },
                SbermarketErrors = Array.Empty<SbermarketErrorDto>()
            },
            Summary = new CheckoutSummary
            {
                BasketPrice = Price(1000), DeliveryPrice = Price(0), Price = Price(1000), AdultItemsPrice = Price(0),
                NonAdultItemsPrice = Price(1000), Promocodes = new(), Discounts = new()
            },
            AvailablePayments = new() { ["offline"] = new PaymentMethodDto { Sum = 1000, ItemsCount = 1, IsActive = true, IsVisible = true } }
        });

        // Both mechanics offered (mechanic 3), 300 of 500 points available.
        private const string Segment = "{\"data\":{\"active_mechanic_id\":3,\"informer_active_two_mechanic\":\"Одно из двух\","
            + "\"informer_no_points\":\"Нет баллов\",\"informer_is_alcohol\":\"Не за алкоголь\",\"informer_comarch_no_connect\":\"Нет связи\"}}";
        /// <summary>
        /// 500 is what the account holds, and 300 is the upper bound the view model must keep the
        /// points to.
        /// </summary>
        private const string Points = "{\"data\":{\"total\":500,\"available\":300}}";

        [Fact]
        public async Task Points_and_a_promo_code_exclude_each_other_and_the_points_stay_within_the_available()
        {
            // The configured app with a store is needed before the checkout view model can be
            // resolved and started.
            var app = await (await new TestApp().WithAppConfig()).WithStore();
            app.Resolve<IEcomContext>().ReceivingMethod = ReceivingMethod.Pickup;
            app.Backend.Answer("/checkout/data", HttpStatusCode.OK, Data);
            app.Backend.Answer("/checkout/segment", HttpStatusCode.OK, Segment);
            app.Backend.Answer("/checkout/points", HttpStatusCode.OK, Points);
            app.Backend.Answer("/lk/address", HttpStatusCode.OK, "{\"addresses\":[]}");
            var tokens = app.Resolve<ITokenService>();
            var user = app.Resolve<IUserContext>();
            await tokens.SaveToken(new TokenModel("token80", TokenLevel.L80));
            user.Profile = new ProfileModel { FirstName = "Иван", Phone = "79990000001" };
            // The view model comes from the container's factory rather than from new, so it gets
            // the services registered above.
            var checkout = app.Resolve<Func<CheckoutViewModel.Parameter, CheckoutViewModel>>()(new CheckoutViewModel.Parameter(false, false, null));
            try
            {
                await checkout.Start();
            }
            finally
            {
                user.Profile = null;
                await tokens.ClearTokens();
            }

            // After Start, neither the promo code section nor the points section is open.
            Assert.Equal((AccordionElementState.Inactive, AccordionElementState.Inactive), (checkout.PromocodeState, checkout.PointsPaymentState));
            // Opening points fills in the largest allowed amount, the 300 available.
            checkout.OnPointsPaymentAdd();
            Assert.Equal(300, checkout.PointsPaymentValue);
            // Only the digits of the typed "1 2a0" count, so it gives 120.
            checkout.SetPointsPaymentValue("1 2a0");
            Assert.Equal(120, checkout.PointsPaymentValue);
            // 9999 is over the 300 available, so it is cut down to 300.
            checkout.SetPointsPaymentValue("9999");
            Assert.Equal(300, checkout.PointsPaymentValue);
            // The value is brought back to 120 before the promo code is opened.
            checkout.SetPointsPaymentValue("1 2a0");

            checkout.OnPromocodeAdd();
            // Opening the promo code closes the points section, and the value reads 300 again
            // rather than the 120 just typed.
            Assert.Equal((AccordionElementState.Active, AccordionElementState.Inactive), (checkout.PromocodeState, checkout.PointsPaymentState));
            Assert.Equal(300, checkout.PointsPaymentValue);

            checkout.OnPointsPaymentAdd();
            // Opening points again closes the promo code, so at most one of the two is active at a
            // time.
            Assert.Equal((AccordionElementState.Inactive, AccordionElementState.Active), (checkout.PromocodeState, checkout.PointsPaymentState));
        }
    }
}
