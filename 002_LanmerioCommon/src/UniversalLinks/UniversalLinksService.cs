/*
 * Turns deep links into in-app navigation. ShouldHandleLink screens a link by its scheme or host.
 * HandleLink parses the link into a Uri, expands it through the link loader when it carries a ref
 * key, and maps the trimmed path to a view model type. It then builds a navigation parameter from
 * repositories, managers and the query string, and adjusts the destination to fit that parameter
 * before calling the navigation service. IsNavigating is raised at the start of HandleLink and
 * cleared by the callback handed to NavigateTo.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using Lanmerio.Common.Managers.UniversalLink;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.GiftCards;
using Lanmerio.Common.Profile.SalesAndNews;
using Lanmerio.Common.Profile.SocialStatus;
using Lanmerio.Common.Profile.Stores;
using Lanmerio.Common.Profile.UserCards;
using Lanmerio.Common.Promotions;
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Lanmerio.Common.UniversalLinks
{
    public class UniversalLinksService : IUniversalLinksService
    {
        private readonly INavigationService _navigationService;
        private readonly ICategoryRepository _categoryRepository;
        private readonly IProductsManager _productsManager;
        private readonly IEcomContext _ecomContext;
        private readonly IUserContext _userContext;
        private readonly IInfoPagesRepository _infoPagesRepository;
        private readonly ILoyaltyManager _loyaltyManager;
        private readonly ICashbackCacheService _cashbackCacheService;
        /// <summary>
        /// Holds catalog-products parameters; what Push returns is what gets passed to navigation,
        /// not the parameter object itself.
        /// </summary>
        private readonly IDataBroker _dataBroker;
        /// <summary>
        /// Expands links whose query has a ref key into their full form.
        /// </summary>
        private readonly UniversalLinkLoader _universalLinkLoader;
        /// <summary>
        /// Set to true on entry to HandleLink; only the completion callback given to NavigateTo
        /// sets it back to false.
        /// </summary>
        public bool IsNavigating { get; private set; }

        /// <summary>
        /// Hosts accepted for https links; links with the "lanmerio" scheme are accepted whatever
        /// their host.
        /// </summary>
        private List<string> _supportedHosts = new List<string>
        {
            "mlnk.shop.example",
            "mlnks.shop.example",
            "test.mlnk.shop.example",
            "test.mlnks.shop.example"
        };

        public UniversalLinksService(INavigationService navigationService, ICategoryRepository categoryRepository, IProductsManager productsManager, IEcomContext ecomContext, IUserContext userContext, IInfoPagesRepository infoPagesRepository, ILoyaltyManager loyaltyManager, ICashbackCacheService cashbackCacheService, IDataBroker dataBroker, UniversalLinkLoader universalLinkLoader)
        {
            _navigationService = navigationService;
            _categoryRepository = categoryRepository;
            _productsManager = productsManager;
            _ecomContext = ecomContext;
            _userContext = userContext;
            _infoPagesRepository = infoPagesRepository;
            _loyaltyManager = loyaltyManager;
            _cashbackCacheService = cashbackCacheService;
            _dataBroker = dataBroker;
            _universalLinkLoader = universalLinkLoader;
        }

        public bool ShouldHandleLink(string link)
        {
            if (string.IsNullOrWhiteSpace(link))
            {
                return false;
            }

            // UriBuilder reads a link without a scheme as http, and Uri lowercases both scheme and
            // host, so the checks below ignore the letter case of the input.
            var uri = new UriBuilder(link).Uri;
            if (uri.Scheme == "lanmerio" || _supportedHosts.Contains(uri.Host))
            {
                return true;
            }

            return false;
        }

        public async Task HandleLink(string link)
        {
            // Raised before any early return below; the only reset shown is the NavigateTo
            // callback at the end.
            IsNavigating = true;

            // See CreateUri for how lanmerio links are rewritten so that the screen name ends up
            // in the path.
            var uri = CreateUri(link);
            var query = HttpUtility.ParseQueryString(uri.Query);

            // A ref key makes the loader replace uri with what it returns; the null-conditional on
            // the next line lets a null uri through, and a null path matches no destination.
            if (query is not null && query.AllKeys.Contains("ref"))
            {
                uri = await _universalLinkLoader.TryGetFullLink(uri);
            }

            var path = uri?.LocalPath.Trim('/');
            
            var destination = GetLinkDestination(path);

            if (destination == null)
            {
                // Paths with no mapped screen are still checked for feedback actions. For example,
                // a path containing "feedback" and "call" starts a support call, and one
                // containing "feedback" and "write" opens the feedback form; anything else is
                // dropped.
                if (uri != null && uri.LocalPath.ContainsIgnoreCase("feedback"))
                {
                    if (uri.LocalPath.ContainsIgnoreCase("call"))
                    {
                        _navigationService.CallToLanmerioSupport();
                    }
                    else if (uri.LocalPath.ContainsIgnoreCase("write"))
                    {
                        _navigationService.WriteFeedback();
                    }
                }
                return;
            }

            // The social_status link always maps to the unconfirmed screen; a profile with a
            // confirmed status is redirected here instead.
            if (destination == typeof(UnconfirmedSocialStatusViewModel) && _userContext.Profile?.IsConfirmedSocialStatus == true)
            {
                destination = typeof(ConfirmedSocialStatusViewModel);
            }

            // A pay-screen link is ignored when the cached cashback balance, read through
            // GetValueOrDefault, is zero.
            if (destination == typeof(LanmerioPay.ViewModels.LanmerioPayViewModel) && _cashbackCacheService.CashbackBalance.GetValueOrDefault() == 0)
            {
                return;
            }

            var parameter = await GetLinkParameter(destination, uri);

            // A category with several children arrives as CategoryViewModel.Parameter; it is
            // repackaged for the products screen and pushed to the data broker.
            if (destination == typeof(CategoryViewModel) && parameter is CategoryViewModel.Parameter parameter1)
            {
                parameter = _dataBroker.Push(new CatalogProductsViewModel.Parameter(parameter1.Category));
                destination = typeof(CatalogProductsViewModel);
            }

            // A category link with a type key yields this parameter, so the destination switches
            // from the category screen to the products list.
            if (parameter is ProductsViewModel.Parameter)
            {
                destination = typeof(ProductsViewModel);
            }

            // A category with one child or none yields a products parameter directly; it is pushed
            // the same way as above.
            if (parameter is CatalogProductsViewModel.Parameter productsViewModelParameter)
            {
                parameter = _dataBroker.Push(productsViewModelParameter);
                destination = typeof(CatalogProductsViewModel);
            }

            // A single info-type slug yields a page parameter, so a single page opens instead of
            // the intermediate list.
            if (parameter is InfoPageViewModel.Parameter)
            {
                destination = typeof(InfoPageViewModel);
            }

            // Stops when the target screen declares a public nested Parameter type but none was
            // built. For example, product?code=Z whose lookup fails leaves parameter null, and
            // ProductDetailsViewModel is not opened.
            if (parameter == null && destination.GetNestedType("Parameter") != null)
            {
                return;
            }

            _navigationService.NavigateTo(destination, parameter, () => { IsNavigating = false; });
        }

        private Uri CreateUri(string url)
        {
            if (!url.StartsWith("lanmerio"))
            {
                return new UriBuilder(url).Uri;
            }

            url = url.Insert(url.IndexOf("://") + 3, "host/");
            return new Uri(url);
        }

        /// <summary>
        /// Exact, case-sensitive match on the trimmed path. A multi-segment path such as
        /// "category/5" or a null path returns null. Both "purchases_history" and "history" lead to
        /// the same screen.
        /// </summary>
        private static Type GetLinkDestination(string path)
        {
            return path switch
            {
                "home" => typeof(Home.HomeViewModel),
                "promotion" => typeof(Promotions.PromotionViewModel),
                "authorize" => typeof(AuthOrRegisterViewModel),
                "categories" => typeof(CatalogViewModel),
                "category" => typeof(CategoryViewModel),
                "product" => typeof(ProductDetailsViewModel),
                "cart" => typeof(Ecom.Cart.ViewModels.CartScreenViewModel),
                "pay" => typeof(LoyaltyProgram.LoyaltyTabViewModel),
                "auchanpay" => typeof(LanmerioPay.ViewModels.LanmerioPayViewModel),
                "cabinet" => typeof(ProfileViewModel),
                "subscriptions" => typeof(SubscriptionsViewModel),
                "orders" => typeof(Profile.Orders.OrdersViewModel),
                "cards" => typeof(UserCardsViewModel),
                "stores" => typeof(StoresViewModel),
                "store" => typeof(StoreDetailsViewModel),
                "infopages" => typeof(InfoPageIntermediateViewModel),
                "faq" => typeof(FAQViewModel),
                "instructions" => typeof(TutorialsIntermediateViewModel),
                "points_transfer" => typeof(LoyaltyPointsTransferOptionsViewModel),
                "points_transfer_charity" => typeof(LoyaltyPointsTransferToCharityViewModel),
                "personal_promotions" => typeof(LoyaltyProgram.MyOffersViewModel),
                "purchases_history" => typeof(LoyaltyProgram.ViewModels.MyPurchase.MyPurchasesViewModel),
                "social_status" => typeof(UnconfirmedSocialStatusViewModel),
                "user_data" => typeof(UserDataViewModel),
                "game" => typeof(NewYearGame.NewYearGameViewModel),
                "history" => typeof(LoyaltyProgram.ViewModels.MyPurchase.MyPurchasesViewModel),
                "burnt-points" => typeof(LoyaltyCardPointsExpirationViewModel),
                "gift_cards" => typeof(GiftCardsViewModel),
                "sales_and_news" => typeof(SalesAndNewsViewModel),
                _ => null
            };
        }

        /// <summary>
        /// Later sources override earlier ones only when they return non-null: first the generic
        /// value, then the destination-specific query value, then the id value. Example:
        /// promotion?id=42 gives PromotionViewModel.Parameter(42).
        /// </summary>
        private async Task<object> GetLinkParameter(Type destination, Uri uri)
        {
            object parameter = await GetGenericParameter(destination);
            var query = HttpUtility.ParseQueryString(uri.Query);
            if (query != null)
            {
                parameter = await GetQueryParameterByDestination(destination, query) ?? parameter;
                parameter = GetQueryParameterByQuery(destination, query) ?? parameter;
            }

            return parameter;
        }

        private async Task<object> GetGenericParameter(Type destination)
        {
            if (destination == typeof(LoyaltyPointsTransferToCharityViewModel))
            {
                return await GetLoyaltyTransferParameter();
            }

            return null;
        }

        private async Task<object> GetLoyaltyTransferParameter()
        {
            // Any failure yields null instead of a parameter; the caller's final guard then
            // decides whether navigation still happens.
            var balance = await _loyaltyManager.GetBalanceAsync(15);
            if (balance.IsFailure)
            {
                return null;
            }

            // Splits the decimal balance, truncating toward zero. Example: 123.45 gives 123
            // points, and (123.45 − 123) × 100 gives 45 kopecks; stamps are truncated the same
            // way.
            var pointsAmount = decimal.ToInt32(balance.Value.PointsAmount);
            var kopecksAmount = decimal.ToInt32((balance.Value.PointsAmount - pointsAmount) * 100);
            var stampsAmount = decimal.ToInt32(balance.Value.StampsAmount);

            var parameter = new LoyaltyPointsTransferNavigationParameter(pointsAmount, kopecksAmount, stampsAmount, pointType: LoyaltyProgram.Enums.LoyaltyPointType.Points, false);

            return parameter;
        }

        /// <summary>
        /// Each of these destinations reads its own query keys; any other destination gets null
        /// here and relies on the generic or id parameter.
        /// </summary>
        private async Task<object> GetQueryParameterByDestination(Type destination, System.Collections.Specialized.NameValueCollection query)
        {
            if (destination == typeof(CategoryViewModel))
            {
                return await GetCategoryParameter(query);
            }

            if (destination == typeof(ProductDetailsViewModel))
            {
                return await GetProductParameter(query);
            }

            if (destination == typeof(InfoPageIntermediateViewModel))
            {
                return await GetInfoPagesParameter(query);
            }

            if (destination == typeof(FAQViewModel))
            {
                return GetFAQParameter(query);
            }

            return null;
        }

        private object GetQueryParameterByQuery(Type destination, System.Collections.Specialized.NameValueCollection query)
        {
            // Requires the id to parse as a long; a missing or non-numeric id returns null, which
            // leaves the earlier parameter in place.
            if (query.AllKeys.Contains("id") && long.TryParse(query["id"], out long id))
            {
                return GetIdParameter(destination, id);
            }

            return null;
        }

        private object GetIdParameter(Type destination, long id)
        {
            // Only promotion and store links use a bare id, and it is cast to int for their
            // parameters; category ids are handled in GetCategoryParameter instead.
            if (destination == typeof(PromotionViewModel))
            {
                return new PromotionViewModel.Parameter((int)id);
            }

            if (destination == typeof(StoreDetailsViewModel))
            {
                return new StoreDetailsViewModel.Parameter((int)id);
            }

            return null;
        }

        private async Task<object> GetCategoryParameter(System.Collections.Specialized.NameValueCollection query)
        {
            
            
            // A type key takes precedence over id and code: it returns a products-list parameter
            // titled from the enum value, and HandleLink then switches the destination to
            // ProductsViewModel.
            if (query.AllKeys.Contains("type"))
            {
                var productsToLoad = query["type"].ToEnum<ProductsToLoad>();
                return new ProductsViewModel.Parameter(productsToLoad.FromProductsTypeToTitle(), string.Empty, productsToLoad);
            }

            Category category = null;
            if (query.AllKeys.Contains("id") && long.TryParse(query["id"], out long id))
            {
                var getTreeResult = await _categoryRepository.TopCategories();
                if (getTreeResult.IsFailure)
                {
                    return null;
                }

                // Searches the top-level tree for the id, down to at most ten levels deep; no
                // match leaves category null.
                category = getTreeResult.Value.FirstOrDefaultRecursive(x => x.Id == id, x => x.Items, maxDepth: 10);
            }
            // Checked after the id search, so when both keys are present the code lookup's result
            // (or a failure's null) wins.
            if (query.AllKeys.Contains("code"))
            {
                var getTreeResult = await _categoryRepository.GetCategoriesTree(query["code"]);
                if (getTreeResult.IsFailure)
                {
                    return null;
                }

                category = getTreeResult.Value.FirstOrDefaultRecursive(x => x.Code == query["code"], x => x.Items, maxDepth: 10);
            }

            // Example: a category with three children opens the category list, one with a single
            // child goes straight to that child's products, and one with no children or null Items
            // shows its own products.
            if (category is not null)
            {
                if (category.Items is not null)
                {
                    if (category.Items.Count > 1)
                    {
                        return new CategoryViewModel.Parameter(category);
                    }

                    if (category.Items.Count == 1)
                    {
                        return new CatalogProductsViewModel.Parameter(category.Items.First());
                    }
                }
                
                return new CatalogProductsViewModel.Parameter(category);
            }
            
            return null;
        }

        private async Task<ProductDetailsViewModel.Parameter> GetProductParameter(System.Collections.Specialized.NameValueCollection query)
        {
            if (query.AllKeys.Contains("code"))
            {
                var result  = await _productsManager.GetProductDetailAsync(query["code"]);
                if (result.IsSuccess)
                {
                    return new ProductDetailsViewModel.Parameter(result.Value, ProductDetailsViewModel.ForCase.Default);
                }
            }

            return null;
        }

        private async Task<object> GetInfoPagesParameter(System.Collections.Specialized.NameValueCollection query)
        {
            if (query.AllKeys.Contains("types"))
            {
                var types = query["types"];
                // Example: types=a,b gives an intermediate list of slugs ["a","b"]; a value
                // without a comma, including a key with no value, gives a single-page parameter.
                if (types?.Contains(",") == true)
                {
                    return new InfoPageIntermediateViewModel.Parameter { InfoTypeSlugs = types.Split(',').ToList() };
                }
                else
                {
                    return new InfoPageViewModel.Parameter(types);
                }
            }
            else if (query.AllKeys.Contains("category"))
            {
                // Keeps the slugs of every page whose position equals the parsed category; a
                // failed load or no matching page returns null.
                var infoPagesPosition = query["category"].ToEnum<InfoPagePosition>();
                var infoPages = await _infoPagesRepository.InfoPages();
                if (infoPages.IsFailure || infoPages.Value.Count(x => x.Position == infoPagesPosition) == 0)
                {
                    return null;
                }
                var fittingInfoPages = infoPages.Value.Where(x => x.Position == infoPagesPosition).Select(x => x.Slug).ToList();

                var title = infoPagesPosition.PositionToCategoryTitle();
                return new InfoPageIntermediateViewModel.Parameter(fittingInfoPages, title);

            }

            return null;
        }

        private object GetFAQParameter(System.Collections.Specialized.NameValueCollection query)
        {
            // Never returns null: a missing or blank slug falls back to FAQType.Default, so FAQ
            // links always pass the final guard in HandleLink.
            if (query.AllKeys.Contains("slug"))
            {
                var faqType = query["slug"];
                if (!string.IsNullOrWhiteSpace(faqType))
                {
                    return new FAQViewModel.Parameter(faqType.ToEnum<FAQType>());
                }
            }

            return new FAQViewModel.Parameter(FAQType.Default);
        }
    }
}
