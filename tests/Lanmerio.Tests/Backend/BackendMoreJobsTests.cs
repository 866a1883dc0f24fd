using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Addresses.DTO;
using Lanmerio.Common.Cashback;
using Lanmerio.Common.Cashback.DTO;
using Lanmerio.Common.Cashback.Transactions.Services;
using Lanmerio.Common.Cashback.Wallet;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Feedback;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Profile.Orders.Services;
using Lanmerio.Common.Profile.UserCards;
using Lanmerio.Common.Profile.UserCards.DTO;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using Lanmerio.Common.Streams;
using Lanmerio.Common.Tooltips;
using Newtonsoft.Json;
using Refit;
using Xunit;
using static Lanmerio.Tests.Backend.BackendFixture;

namespace Lanmerio.Tests.Backend
{
    /// <summary>
    /// Issue 14's done-check, continued: the jobs of jobs.md that BackendJobsTests leaves out, read
    /// through the app's own Refit interfaces under the production base paths of their providers.
    /// </summary>
    public sealed class BackendMoreJobsTests : IClassFixture<BackendFixture>
    {
        // Path prefixes of the other production base URLs (Recommendations, Transactions, Processing;
        // the streams and cashback hosts have none).
        private const string Recommendations = "/api/2.0/recommendation", Transactions = "/ts", Processing = "/api";

        private static readonly CancellationToken None = default;
        private readonly BackendFixture _b;

        public BackendMoreJobsTests(BackendFixture backend) => _b = backend;

        private async Task<string> DeviceKey() =>
            "Token " + (await _b.Api<IAuthApi>(Admin).Udid(new UdidPayload { Udid = "device-m" })).Key;

        // As RecommendationApiService reads the body.
        private static async Task<string[]> Items(System.Net.Http.HttpResponseMessage response)
        {
            Assert.True(response.IsSuccessStatusCode);
            return JsonConvert.DeserializeObject<RecommendationResponse.Item[]>(await response.Content.ReadAsStringAsync()).Select(i => i.GimaId).ToArray();
        }

        [Fact]
        public async Task StreamsAndRecommendations()
        {
            var streams = await _b.Api<IStreamApi>("").GetStreams("lanmerio");
            Assert.Equal(200, streams.Status);
            var onAir = Assert.Single(streams.Body.AvailableStreams);
            Assert.Equal("lanmerio", onAir.Application);
            Assert.Equal("Готовим ужин", onAir.Name);
            Assert.Equal("s-2", Assert.Single(streams.Body.PlannedStreams).Id);

            var recommendations = _b.Api<IRecommendationApi>(Recommendations);
            var popular = await Items(await recommendations.Popular("session-1", "1"));
            Assert.Contains("501001", popular);
            var related = await Items(await recommendations.Related("session-1", "1", new[] { "501001" }));
            Assert.NotEmpty(related);
            Assert.DoesNotContain("501001", related); // the product asked about is left out
            Assert.NotEmpty(await Items(await recommendations.PersonalRecommendations("session-1", "1")));
            Assert.NotEmpty(await Items(await recommendations.Search("session-1", "1", "сыр")));

            // The products of a recommendation block are then read from the catalogue.
            var products = await _b.Api<IProductsApi>(Ecom).GetProductsByGimaIdAsync("1", related.Take(2).ToArray());
            Assert.Equal(related.Take(2), products.Select(p => p.GimaId.ToString()));
        }

        [Fact]
        public async Task DriveIn_CarsSavedListedReplaced_AndArrivalAtPickup()
        {
            var token = await _b.SignIn(NewPhone());
            var cars = _b.Api<ICarsApi>(Ecom);
            Assert.Empty((await cars.Cars(token)).Cars);

            var saved = await cars.UpdateCars(token, new SetCarsRequest(new List<CarDto>
            {
                new() { Default = true, CarNumber = "А123ВС777", CarMark = "Lada", CarColor = "белый" },
                new() { CarNumber = "М456ОР199", CarMark = "Kia", CarColor = "синий" }
            }));
            Assert.Equal(2, saved.Cars.Select(c => c.Id).Distinct().Count());
            Assert.All(saved.Cars, c => Assert.NotNull(c.Id));
            var listed = (await cars.Cars(token)).Cars;
            Assert.Equal(new[] { "А123ВС777", "М456ОР199" }, listed.Select(c => c.CarNumber));
            Assert.True(listed[0].Default);

            var kept = listed[1];
            kept.Default = true;
            await cars.UpdateCars(token, new SetCarsRequest(new List<CarDto> { kept }));
            var left = Assert.Single((await cars.Cars(token)).Cars);
            Assert.Equal(kept.Id, left.Id);
            Assert.Equal("Kia", left.CarMark);

            // "I'm at the pickup point": the account's own order takes it, another's is not found.
            var known = await _b.SignIn(KnownPhone);
            var orders = _b.Api<IOrdersApi>(Ecom);
            var order = (await orders.GetOrdersAsync(known, 1, 10)).Orders.First();
            await orders.UpdateOrderAsync(known, order.Id.Value, new UpdateCartRequest("1", 600));
            var foreign = await Assert.ThrowsAsync<ApiException>(() => orders.UpdateOrderAsync(token, order.Id.Value, new UpdateCartRequest("1", 600)));
            Assert.Equal(HttpStatusCode.NotFound, foreign.StatusCode);
        }

        [Fact]
        public async Task CashbackWallet_BalanceTransactionsWalletPassesAndSavedBankCards()
        {
            var known = await _b.SignIn(KnownPhone);
            var profile = (await _b.Api<IPersonalCabinetApi>(Lk).GetProfile(known)).Profile;
            var cashback = _b.Api<ICashbackApi>("");
            var balance = await cashback.GetBalanceAsync(new BodyDto(known, profile.MagentoAccountId), None);
            Assert.Equal("00", balance.TxnRspCode);
            Assert.Equal("RUB", balance.AvlBalCurrency);
            Assert.Equal("0.00", balance.AvlBalAmount);
            var refused = await Assert.ThrowsAsync<ApiException>(() => cashback.GetBalanceAsync(new BodyDto("not-issued", 1), None));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);

            var transactions = _b.Api<ITransactionsApi>(Transactions);
            var list = await transactions.GetTransactionsAsync(known, "muid-1", "2026-01-01", "2026-12-31", null, None);
            Assert.Empty(list.Transactions);
            var missing = await Assert.ThrowsAsync<ApiException>(() => transactions.GetTransactionDetailsAsync(1, known, "muid-1", None));
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);

            var wallet = _b.Api<IWalletApi>(Admin);
            Assert.True((await wallet.LoyaltyQrPassCheckAndroid(known, "device-1", None)).CanAdd);
            Assert.EndsWith("2775000000000017", (await wallet.LoyaltyQrPassAndroid(known, "device-1", None)).AddUrl);
            var fresh = await _b.SignIn(NewPhone());
            Assert.False((await wallet.LoyaltyQrPassCheckAndroid(fresh, "device-1", None)).CanAdd); // no card yet

            // Saved bank cards: none bound; binding opens the processing page.
            var cards = _b.Api<IUserCardsApi>(Processing);
            var tokens = await cards.Tokens("100001");
            Assert.Equal(0, tokens.Code);
            Assert.Empty(tokens.Cards);

            var bind = await cards.CreateTokenValidate(new CreateTokenRequestDto { RefNumber = "ref-7", SignedDateTime = "2026-12-13T12:00:00", TransactionType = "token" });
            Assert.Equal("ref-7", bind.RefNumber);
            Assert.False(string.IsNullOrEmpty(bind.TokenUrl)); // the processing page that binds the card
            var deleted = await cards.DeleteToken(new DeleteTokenRequestDto { RefNumber = "ref-8", TokenId = "1" });
            Assert.Equal("ref-8", deleted.RefNumber);
            Assert.Equal(0, deleted.Code);
        }

        [Fact]
        public async Task InfoPagesFaqTutorialsTooltipsGreetingsAndLogFeedbackConfig()
        {
            var key = await DeviceKey();
            var info = _b.Api<IInfoPagesApi>(Admin);
            var pages = await info.InfoPages(key);
            Assert.Equal(new[] { "payment-delivery", "refund-exchange", "loyalty-rules" }, pages.Select(p => p.Slug));
            Assert.Equal(InfoPagePosition.Documents, pages.Last().Position);
            var faq = await info.FAQ(key, FAQType.Default);
            Assert.Equal(3, faq.SelectMany(f => f.Entries).Count());
            Assert.Equal("Как отменить заказ?", faq.First().Entries.First().Question);
            Assert.Equal("Как сделать заказ", Assert.Single(await info.Tutorials(key)).Title);
            var refused = await Assert.ThrowsAsync<ApiException>(() => info.InfoPages("Token not-issued"));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);

            Assert.NotEmpty(await _b.Api<ITooltipsApi>(Admin).Tooltips(key));
            var greeting = Assert.Single(await _b.Api<ILoyaltyProgramAdminApi>(Admin).GetGreetingsForTheUser(key, new[] { "welcome" }, None));
            Assert.Equal("welcome", greeting.Slug);
            var config = await _b.Api<IFeedbackApi>(Admin).Config(key);
            Assert.Equal(2, config.Categories.Length);
            Assert.Equal(2, config.Cities.Length); // one per region
        }

        [Fact]
        public async Task LoyaltyCard_HistoryDetailsExpiration_BlockAndReattachPlastic()
        {
            var loyalty = _b.Api<ILoyaltyProgramApi>(BackendFixture.Loyalty);
            var known = await _b.SignIn(KnownPhone);
            var phone = NewPhone();
            var fresh = await _b.SignIn(phone);
            await loyalty.Enrollment(fresh, new { }, None);
            Assert.Empty(await loyalty.ExpirationPoints(fresh, None));
            await loyalty.PointsTransferToAnotherUser(known, long.Parse(phone), 50, None);

            var income = Assert.Single(await loyalty.Purchases(fresh, None));
            Assert.Equal(50m, income.Points);
            var details = await loyalty.TransactionDetails(fresh, income.TransactionNumber, None);
            Assert.Equal(income.TransactionNumber, details.TransactionNumber);
            Assert.Equal(5m, Assert.Single(await loyalty.ExpirationPoints(fresh, None)).Points); // a tenth burns
            Assert.Empty((await loyalty.DelayedPoints(fresh, None)).DelayedPoints);
            Assert.False((await loyalty.SocialStatus(fresh, None)).Value);

            await loyalty.BlockCard(fresh, new LoyaltyCardBlockDto { Reason = "lost" }, None);
            Assert.Equal("BLOCKED", (await loyalty.Balance(fresh, None)).Status);
            await Assert.ThrowsAsync<ApiException>(() => loyalty.QrCode(fresh, None));
            await loyalty.BlockAndReissueCard(fresh, "2775 0000 1111 2222", "123", None);
            var card = await loyalty.Balance(fresh, None);
            Assert.Equal("ACTIVE", card.Status);
            Assert.Equal("2775000011112222", card.IdentifierNumber);
            Assert.Equal(50m, card.Balance.Balances.Single().Points);
        }

        [Fact]
        public async Task DeliveryAddress_SuggestGeolocateSaveAndShopsForAddress()
        {
            var token = await _b.SignIn(NewPhone());
            var suggestions = _b.Api<IAddressSuggestionsApi>(Ecom);
            var found = (await suggestions.Suggest(new SuggestRequest { Query = "Невский", Count = 5 })).Suggestions;
            Assert.Equal("Санкт-Петербург, Невский пр., 100", Assert.Single(found).AddressString);
            var near = (await suggestions.Geolocate(55.64f, 37.62f, 1, 500)).Suggestions;
            Assert.Equal("Москва, Варшавское ш., 87", Assert.Single(near).AddressString);

            var addresses = _b.Api<IAddressApi>(Ecom);
            Assert.Empty((await addresses.Addresses(token)).Addresses);
            await addresses.UpdateAddress(token, new SetAddressRequest(near[0]));
            Assert.Equal(near[0].AddressString, Assert.Single((await addresses.Addresses(token)).Addresses).AddressString);

            var shops = (await _b.Api<IStoreApi>(Ecom).Shops(55.64f, 37.62f)).Shops;
            Assert.NotEmpty(shops);
            Assert.All(shops, s => Assert.Contains(ReceiveMethod.Delivery, s.ReceiveMethods));
        }

        [Fact]
        public async Task CatalogueCartAndCheckoutExtras_BrandPromoFiltersAdultCommentGuestSegment()
        {
            var products = _b.Api<IProductsApi>(Ecom);
            var ecom = _b.Api<IEcomApi>(Ecom);
            Assert.Equal(new[] { "cheese", "clothes", "fruits", "vegetables" }, (await ecom.Brand(1, "lanmerio")).Categories.Select(c => c.Code).OrderBy(c => c));
            Assert.Equal("milk-25", (await products.GetProductsPromoOnlyAsync(1, 0, null, null, new List<string>(), null)).Items.Single().Code);
            Assert.Equal(2, (await products.GetFiltersAsync("milk", 1, new FilterRequestDto(new Dictionary<string, object>()))).ProductCounter);

            var token = await _b.SignIn(NewPhone());
            await ecom.AddOrDeleteCartItem(token, new CartItemRequest { CanChangeOffer = true, Items = new[] { new ProductOfferDto { OfferId = 1007, Count = 1 }, new ProductOfferDto { OfferId = 1004, Count = 2 } } });
            await ecom.AddCommentToItem(token, new CartItemAddCommentRequest { Items = new[] { new ProductOfferBaseDto { OfferId = 1004, Comment = "спелые" } } });
            await ecom.ClearAdultProductFromCart(token);
            var line = Assert.Single((await ecom.Cart(token)).Items); // the wine is gone
            Assert.Equal(1004, line.Product.Id);
            Assert.Equal("спелые", line.Comment);
            Assert.Equal(0, (await ecom.CartStampDiscount(token)).Data.Stamps);
            Assert.Equal(1, (await _b.Api<ICheckoutApi>(Ecom).Segment(token)).Content.ActiveMechanicId);

            var guest = await ecom.CartMerchantNoAuth(new CartItemNotAuthRequest { Merchant = "1", Items = new[] { new ProductOfferDto { OfferId = 1004, Count = 2 }, new ProductOfferDto { OfferId = 1005, Count = 1 } } });
            Assert.True(guest.WasBasketChanged); // no cucumbers in shop 1
            Assert.Equal(318m, guest.Cart.Summary.Total.Value);
        }

        [Fact]
        public async Task Account_ChangePhoneByPin_NewAccount_GameTokenAndPasswordRecovery()
        {
            var cabinet = _b.Api<IPersonalCabinetApi>(Lk);
            var token = await _b.SignIn(NewPhone());
            var newPhone = NewPhone();
            await cabinet.BeginVerifyPhone(token, newPhone, false);
            await Assert.ThrowsAsync<ApiException>(() => cabinet.VerifyPhone(token, newPhone, "x"));
            await cabinet.VerifyPhone(token, newPhone, await _b.LastPin(newPhone));
            Assert.Equal(newPhone, (await cabinet.GetProfile(token)).Profile.TelNumForReg);
            var taken = await Assert.ThrowsAsync<ApiException>(() => cabinet.BeginVerifyPhone(token, KnownPhone, false));
            Assert.Equal(201, (await taken.GetContentAsAsync<BasePersonalCabinetResponseDto>()).Error);

            var created = await cabinet.CreateNewAccount(new ProfileDto { GivenName = "Ольга" }, token);
            Assert.Equal(newPhone, created.Profile.TelNumForReg);
            Assert.Equal("Ольга", (await cabinet.GetProfile(created.AccessToken)).Profile.GivenName);

            Assert.Equal(32, (await cabinet.NewYearGameToken(created.AccessToken, None)).Length);
            Assert.True((await cabinet.RecoverPassword("anna@example.org")).Success);
        }
    }
}
