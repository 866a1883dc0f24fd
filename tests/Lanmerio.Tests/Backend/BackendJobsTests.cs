using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.AdminTool.Onboardings.Infrastructure;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Reviews.DTO;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Enums;
using Lanmerio.Common.Profile.Orders.Services;
using Lanmerio.Common.Profile.Stores.Services;
using Lanmerio.Common.Profile.GiftCards.Infrastructure;
using Lanmerio.Common.Profile.WaitList.Api;
using Lanmerio.Common.Reviews;
using Lanmerio.Common.SupportChat;
using Lanmerio.Common.Tooltips;
using Newtonsoft.Json;
using Refit;
using Xunit;
using static Lanmerio.Tests.Backend.BackendFixture;

namespace Lanmerio.Tests.Backend
{
    /// <summary>
    /// Issue 14's done-check: the endpoints of the jobs in jobs.md answer in the shapes the app's own
    /// Refit interfaces read, with values computed from the requests. Each fact uses its own account.
    /// </summary>
    public sealed class BackendJobsTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture _b;

        public BackendJobsTests(BackendFixture backend) => _b = backend;

        [Fact]
        public async Task AppStart_UdidInitializeAppConfigOnboardingsPromptsPromotions()
        {
            var initialized = await _b.Api<IAdminToolApi>(Admin).Initialize(new UdidPayload { Udid = "device-a" }, "001", "0c5b2444-70a0-4932-980c-b4dc0d3f02b5", "Lanmerio/1.0");
            Assert.False(string.IsNullOrEmpty(initialized.Udid.Key));
            Assert.Equal(MaintenanceType.Disabled, initialized.AppConfig.MaintenanceStatus);

            var key = (await _b.Api<IAuthApi>(Admin).Udid(new UdidPayload { Udid = "device-a" })).Key;
            Assert.NotEqual(initialized.Udid.Key, key);

            var admin = _b.Api<IAdminToolApi>(Admin);
            Assert.Equal(MaintenanceType.Disabled, (await admin.AppConfig("Token " + key, "Lanmerio/1.0")).MaintenanceStatus);
            await _b.Raw.PostAsync("/_test/maintenance/3", null);
            try
            {
                Assert.Equal(MaintenanceType.DelayedBlocking, (await admin.AppConfig("Token " + key, "Lanmerio/1.0")).MaintenanceStatus);
            }
            finally
            {
                await _b.Raw.PostAsync("/_test/maintenance/1", null);
            }
            var unknown = await Assert.ThrowsAsync<ApiException>(() => admin.AppConfig("Token not-issued", "Lanmerio/1.0"));
            Assert.Equal(HttpStatusCode.Unauthorized, unknown.StatusCode);

            var onboardings = await _b.Api<IOnboardingsAPI>(Admin).Onboardings("Token " + key, "001", new[] { "all" }, "Lanmerio/1.0");
            var onboarding = Assert.Single(onboardings);
            Assert.Equal("Копите баллы", onboarding.Title);
            Assert.Equal(OnboardingActionType.Close, onboarding.ActionType); // enum fields in their wire strings
            Assert.Equal(new[] { OnboardingPositionType.HomePage }, onboarding.Positions);
            var prompts = await _b.Api<ITooltipsApi>(Admin).Tooltips("Token " + key);
            Assert.Equal(TooltipTargetType.LoyaltyCard, Assert.Single(prompts).Target);
            var promotions = await _b.Api<IPromotionsApi>(Admin).Promotions("Token " + key, "0c5b2444-70a0-4932-980c-b4dc0d3f02b5", "001", new string[0], "Lanmerio/1.0");
            Assert.Equal(new[] { "dairy", "fruits" }, promotions.Select(p => p.CategoryCode));
            Assert.Equal(new[] { PromotionKind.Catalog, PromotionKind.Native }, promotions.Select(p => p.Kind));
        }

        [Fact]
        public async Task SignIn_NewPhone_SmsPinTokenProfileLogout()
        {
            var cabinet = _b.Api<IPersonalCabinetApi>(Lk);
            var phone = NewPhone();
            var token20 = (await cabinet.Token20("service")).AccessToken;
            Assert.True((await cabinet.ValidateToken(token20)).Validate);

            Assert.Equal(1, (await cabinet.CheckPhone(token20, phone, "device-1", false)).Result); // unknown phone: new account
            var pin = await _b.LastPin(phone);
            var wrong = ((int.Parse(pin) + 1) % 10000).ToString("D4");
            var refused = await Assert.ThrowsAsync<ApiException>(() => cabinet.Token80(phone, wrong, "device-1"));
            Assert.Equal(303, (await refused.GetContentAsAsync<BasePersonalCabinetResponseDto>()).Error);

            var token80 = (await cabinet.Token80(phone, pin, "device-1")).AccessToken;
            var profile = (await cabinet.GetProfile(token80)).Profile;
            Assert.Equal(phone, profile.TelNumForReg);
            Assert.Null(profile.GivenName);

            var updated = (await cabinet.UpdateProfile(new ProfileDto { GivenName = "Пётр", Mail = "petr@example.org" }, token80)).Profile;
            Assert.Equal("Пётр", updated.GivenName);
            Assert.Equal("petr@example.org", (await cabinet.GetProfile(token80)).Profile.Mail);
            Assert.NotEmpty((await cabinet.GetSubscriptions(token80)).SubscriptionTypes);

            Assert.Equal("success", (await cabinet.Logout(token80, false)).LogoutStatus);
            var expired = await Assert.ThrowsAsync<ApiException>(() => cabinet.GetProfile(token80));
            Assert.Equal(HttpStatusCode.Unauthorized, expired.StatusCode);
        }

        [Fact]
        public async Task SignIn_KnownAccount_ByPhoneAndByEmail()
        {
            var cabinet = _b.Api<IPersonalCabinetApi>(Lk);
            var token20 = (await cabinet.Token20("service")).AccessToken;
            Assert.Equal(0, (await cabinet.CheckPhone(token20, "+7 999 000-00-01", "device-1", false)).Result);
            var byPhone = (await cabinet.Token80(KnownPhone, await _b.LastPin(KnownPhone), "device-1")).AccessToken;
            Assert.Equal("Анна", (await cabinet.GetProfile(byPhone)).Profile.GivenName);

            var byMail = (await cabinet.Token80ByEmail("anna@example.org", "Lanmerio-2026", "device-1")).AccessToken;
            Assert.Equal(KnownPhone, (await cabinet.GetProfile(byMail)).Profile.TelNumForReg);
            await Assert.ThrowsAsync<ApiException>(() => cabinet.Token80ByEmail("anna@example.org", "wrong", "device-1"));
        }

        [Fact]
        public async Task Catalog_CategoriesProductsDetails()
        {
            var ecom = _b.Api<IEcomApi>(Ecom);
            var top = await ecom.TopCategories(1);
            Assert.Contains(top, c => c.Code == "dairy");
            var preview = await ecom.CategoriesPreview(1, "dairy");
            Assert.Equal(new[] { "milk", "cheese" }, preview.SubCategories.Select(c => c.Category.Code));

            var products = _b.Api<IProductsApi>(Ecom);
            var milk = await products.GetAllProductsByCategoryAsync("milk", 1, 0, null, null, null, new List<string>());
            Assert.Equal(2, milk.Range);
            Assert.Equal(new[] { "milk-25", "milk-32" }, milk.Items.Select(p => p.Code).OrderBy(c => c));

            var detail = await products.GetProductDetailWithoutTokenAsync("milk-32", 1);
            Assert.Equal("Молоко 3,2% 1 л", detail.Title);
            Assert.Equal(89.9, detail.Price.Value);
            var byGima = await products.GetProductsByGimaIdAsync("1", new[] { "501003", "501004" });
            Assert.Equal(new[] { "cheese-ros", "apple-gala" }, byGima.Select(p => p.Code));
            Assert.NotEmpty((await products.GetSortTypes()).Items);
        }

        [Fact]
        public async Task Stores_RegionsShopsCurrentShopReceiveMethods()
        {
            var token = await _b.SignIn(NewPhone());
            var stores = _b.Api<IStoreApi>(Ecom);
            Assert.Equal(2, (await stores.Regions("Lanmerio/1.0")).Regions.Count);
            Assert.Equal(3, (await stores.Shops()).Shops.Count);

            var current = await stores.CurrentOrDefault(token);
            Assert.Null(current.Current);
            Assert.Equal(1, current.Default.MerchantId);
            Assert.False((await stores.SetCurrentShop(token, new SetShopRequest(2, 2, null))).BasketChanged);
            Assert.Equal(2, (await stores.CurrentOrDefault(token)).Current.MerchantId);
            var methods = (await stores.GetReceiveMethods(token, null, null)).Data;
            Assert.True(methods.IsReceiveMethodSet);
            Assert.Contains(methods.ReceiveMethods, m => m.IsSelectedMethod);

            var full = _b.Api<IFullStoreApi>(Admin);
            var all = await full.GetStores();
            Assert.Equal(3, all.Count);
            Assert.Equal(all[0].Id, (await full.GetStore(all[0].Id)).Id);
            Assert.Equal(2, (await _b.Api<IRegionApi>(Admin).GetRegions()).Count);
        }

        private static CartItemRequest Put(long offerId, double count) =>
            new CartItemRequest { CanChangeOffer = true, Items = new[] { new ProductOfferDto { OfferId = offerId, Count = count } } };

        [Fact]
        public async Task Cart_AddChangeRefuseClear_TotalsFollow()
        {
            var token = await _b.SignIn(NewPhone());
            var ecom = _b.Api<IEcomApi>(Ecom);
            Assert.Empty((await ecom.Cart(token)).Items);

            Assert.True((await ecom.AddOrDeleteCartItem(token, Put(1001, 2))).Changed.Single().Add);
            await ecom.AddOrDeleteCartItem(token, Put(1004, 1));
            var cart = await ecom.Cart(token);
            Assert.Equal(new long?[] { 1001, 1004 }, cart.Items.Select(i => i.Product.Id));
            Assert.Equal(2 * 89.9m + 159m, cart.Summary.Total.Value);
            Assert.Equal(199m, cart.Summary.DeliveryPrice); // under the free-delivery sum

            await ecom.AddOrDeleteCartItem(token, Put(1001, 1));
            Assert.Equal(89.9m + 159m, (await ecom.CartNoCache(token)).Summary.Sum.Value);
            var refused = (await ecom.AddOrDeleteCartItem(token, Put(1005, 1))).Changed.Single(); // no stock in shop 1
            Assert.False(refused.Add);
            Assert.Equal(2, (await ecom.Cart(token)).Items.Count);

            await ecom.ClearCart(token);
            Assert.Empty((await ecom.Cart(token)).Items);
            Assert.Equal(0m, (await ecom.Cart(token)).Summary.Total.Value);
        }

        [Fact]
        public async Task Orders_CheckoutPlaceListCancel_AndOnlinePayment()
        {
            var token = await _b.SignIn(NewPhone());
            var ecom = _b.Api<IEcomApi>(Ecom);
            var checkout = _b.Api<ICheckoutApi>(Ecom);
            var orders = _b.Api<IOrdersApi>(Ecom);

            await ecom.AddOrDeleteCartItem(token, Put(1003, 2));
            var data = await checkout.Data(token, JsonConvert.SerializeObject(new CheckoutDataRequest(2, null, false)));
            Assert.Equal(1498m, data.Summary.BasketPrice.Value);
            Assert.Equal(0, (await checkout.Points(token)).Content.Total); // a new account has no card

            var placed = await checkout.Commit(token, new CheckoutCommitDto { Receive = new CheckoutReceive { MethodId = 2 }, Payment = new CheckoutPayment { PaymentMethod = "offline" } });
            var id = int.Parse(placed.OrderIds.Single());
            Assert.Empty((await ecom.Cart(token)).Items);

            var list = await orders.GetOrdersAsync(token, 1, 10);
            var order = Assert.Single(list.Orders);
            Assert.Equal(id, order.Id);
            Assert.Equal(1498m, order.ProductsOnlyPrice);
            Assert.True(order.IsCancellationPossible);
            Assert.Equal("cheese-ros", (await orders.GetOrderAsync(token, id.ToString())).Order.Deliveries.Single().Products.Single().Code);

            var reason = (await _b.Api<IOrderCancellationReasonsApi>(Ecom).GetOrderCancellationReasonsAsync()).Reasons.First();
            var cancelled = await orders.CancelOrderAsync(token, id, new OrderCancellationRequestDto(reason.Id));
            Assert.Equal(id, cancelled.OrderId);
            Assert.Equal(reason.Reason, cancelled.CancellationReason);
            Assert.Equal(CustomerStatus.Canceled, (await orders.GetOrdersAsync(token, 1, 10)).Orders.Single().CustomerStatus);

            // Online: unpaid until the billing service (a test's own call) marks it paid.
            await ecom.AddOrDeleteCartItem(token, Put(1004, 1));
            var online = await checkout.Commit(token, new CheckoutCommitDto { Receive = new CheckoutReceive { MethodId = 2 }, Payment = new CheckoutPayment { PaymentMethod = "online" } });
            Assert.False(string.IsNullOrEmpty(online.PaymentUrl));
            var onlineId = online.OrderIds.Single();
            Assert.Equal(PaymentStatus.NotPaid, (await orders.GetOrderAsync(token, onlineId)).Order.PaymentStatus);
            (await _b.Raw.PostAsync($"/_test/orders/{onlineId}/paid", null)).EnsureSuccessStatusCode();
            Assert.Equal(PaymentStatus.Paid, (await orders.GetOrderAsync(token, onlineId)).Order.PaymentStatus);
            Assert.Equal(onlineId, (await checkout.OrderData(token, onlineId)).Order.Number);

            await orders.RepeatOrderAsync(token, int.Parse(onlineId), new RepeatCartRequest("1"));
            Assert.Equal(1004, (await ecom.Cart(token)).Items.Single().Product.Id);
        }

        [Fact]
        public async Task FavoritesAndWaitList_AddListDelete()
        {
            var token = await _b.SignIn(NewPhone());
            var favorites = _b.Api<IFavoritesApi>(Ecom);
            await favorites.AddProduct(token, new FavoritesDtos.AddRequestDto { GimaId = "501003" });
            await favorites.AddProduct(token, new FavoritesDtos.AddRequestDto { GimaId = "501006" });
            var listed = await favorites.Favorites(token, new FavoritesDtos.FavoritesRequestDto());
            Assert.Equal(new[] { "cheese-ros", "tshirt-basic" }, listed.Data.Items.Select(p => p.Code).OrderBy(c => c));
            await favorites.DeleteProduct(token, new FavoritesDtos.AddRequestDto { GimaId = "501003" });
            Assert.Equal("tshirt-basic", (await favorites.Favorites(token, new FavoritesDtos.FavoritesRequestDto())).Data.Items.Single().Code);
            Assert.NotEmpty((await favorites.FavoriteFields(token)).Sorts);

            var waitList = _b.Api<IWaitListApi>(Ecom);
            var added = await waitList.AddProduct(token, new WaitListDtos.AddRequestDto { GimaId = 501005, StoreId = 1 });
            Assert.Equal(1, added.Data.QtyAllProductsInWaitList);
            await waitList.AddProduct(token, new WaitListDtos.AddRequestDto { GimaId = 501001, StoreId = 1 });
            var all = await waitList.WaitListProducts(token, new WaitListDtos.WaitListRequestDto { StoreId = 1 });
            Assert.Equal(2, all.Data.QtyAllProductsInWaitList);
            Assert.Equal(1, all.Data.QtyActiveProductsInWaitList); // cucumbers are out of stock
            Assert.True((await waitList.GetNotification(token, new WaitListDtos.NotificationRequestDto { StoreId = 1 })).DataForNotification.NotificationRequired);
            await waitList.DeleteProduct(token, new WaitListDtos.DeleteRequestDto { GimaId = 501001 });
            Assert.Equal(new[] { 501005 }, (await waitList.WaitListProducts(token, new WaitListDtos.WaitListRequestDto { StoreId = 1 })).Data.GimaIds);
        }

        [Fact]
        public async Task Loyalty_EnrollBalanceQrTransfer()
        {
            var loyalty = _b.Api<ILoyaltyProgramApi>(BackendFixture.Loyalty);
            var none = default(System.Threading.CancellationToken);
            var known = await _b.SignIn(KnownPhone);
            var phone = NewPhone();
            var fresh = await _b.SignIn(phone);

            Assert.Equal("NEED_REGISTRATION", (await loyalty.Balance(fresh, none)).Status);
            Assert.True((await loyalty.Enrollment(fresh, new { }, none)).LoyaltyId > 0);
            var card = await loyalty.Balance(fresh, none);
            Assert.Equal("ACTIVE", card.Status);
            Assert.Equal(0m, card.Balance.Balances.Single().Points);
            Assert.StartsWith(card.IdentifierNumber, (await loyalty.QrCode(fresh, none)).QrCode);

            var before = (await loyalty.Balance(known, none)).Balance.Balances.Single().Points;
            Assert.Equal("2775000000000017", (await loyalty.Balance(known, none)).IdentifierNumber);
            await loyalty.PointsTransferToAnotherUser(known, long.Parse(phone), 100, none);
            Assert.Equal(before - 100, (await loyalty.Balance(known, none)).Balance.Balances.Single().Points);
            Assert.Equal(100m, (await loyalty.Balance(fresh, none)).Balance.Balances.Single().Points);
            await loyalty.PointsTransferToLanmerioFund(fresh, 40, none);
            Assert.Equal(60m, (await loyalty.Balance(fresh, none)).Balance.Balances.Single().Points);
            Assert.Equal(2, (await loyalty.Purchases(fresh, none)).Count());
            Assert.NotEmpty(await loyalty.Purchases(known, none));
        }

        [Fact]
        public async Task Search_ByQueryHintsAndPriceChecker()
        {
            var search = _b.Api<ISearchAPI>(Ecom);
            var found = await search.SearchProductsByQueryAsync("молоко", 1, null, null, null);
            Assert.Equal(2, found.Count);
            Assert.Equal(new[] { "milk-25", "milk-32" }, found.Items.SelectMany(c => c.Products).Select(p => p.Code).OrderBy(c => c));
            var hints = await search.AutohintsBySearchQuery("сыр", 1, null, "online");
            Assert.Equal("Сыр Российский 45%", hints.Data.Autofills.Single().Text);

            var byEan = await _b.Api<IPriceCheckerApi>(Ecom).ProductByEan(new PriceCheckerRequestDto { Eans = new List<long> { 4600000001004 } });
            Assert.Equal("Яблоки Гала", byEan.Single().Name);
        }

        [Fact]
        public async Task Reviews_CheckWriteRead()
        {
            var token = await _b.SignIn(NewPhone());
            var reviews = _b.Api<IReviewsEcomApi>(Ecom);
            Assert.Equal(CheckAddingStatus.CanReview, (await reviews.CheckAdding(token, 501004, "online")).Data.Result);
            await reviews.Create(token, new ReviewCreateRequestDto { GimaId = 501004, Rate = 4, Review = "Сладкие и хрустящие", Images = new int[0] });
            Assert.Equal(CheckAddingStatus.AlreadyReviewed, (await reviews.CheckAdding(token, 501004, "online")).Data.Result);

            var read = await _b.Api<IProductsApi>(Ecom).GetProductReviewsAsync(new ReviewsRequestBodyDto { GimaId = "501004" });
            var review = Assert.Single(read.Data.Reviews);
            Assert.Equal(4, review.Rate);
            Assert.Equal("Сладкие и хрустящие", review.Text);
        }

        [Fact]
        public async Task SupportFeedbackAndGiftCard()
        {
            var token = await _b.SignIn(NewPhone());
            var feedback = _b.Api<IDynamicFeedbackApi>(Ecom);
            var none = default(System.Threading.CancellationToken);
            Assert.True((await feedback.IsFeedbackActive(none)).IsActive);
            var topic = (await feedback.GetCategories(none)).Categories.First().Topics.First();
            Assert.NotEmpty((await feedback.GetFields(topic.ServiceCrmId.ToString(), none)).Fields);
            var filed = await feedback.Respond(new { topic_id = topic.Id, text = "Не открывается корзина" }, none);
            Assert.StartsWith("CAS-", filed.CaseNumber);
            Assert.Contains(filed.CaseNumber, await _b.Raw.GetStringAsync("/_test/feedback"));

            var chat = _b.Api<ISupportChatAPI>(Admin);
            var before = (await chat.GetMessageCount("cmd", token)).Count;
            await chat.TestReceiveMessage(new Lanmerio.Common.SupportChat.DTO.WSDataDTO());
            Assert.Equal(before + 1, (await chat.GetMessageCount("cmd", token)).Count);

            var giftCards = _b.Api<IGiftCardsApi>("");
            Assert.Equal(1000, (await giftCards.GiftCardData(token, "1234567812345678", "1234")).Amount);
            await Assert.ThrowsAsync<ApiException>(() => giftCards.GiftCardData(token, "1234567812345678", "0000"));
        }
    }
}
