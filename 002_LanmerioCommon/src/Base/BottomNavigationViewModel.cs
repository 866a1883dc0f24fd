using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Profile.WaitList;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// The tab bar of the signed-in app: the cart badge and its sum, the badge of new offers on the
    /// loyalty tab and the wait-list counter on the profile tab.
    /// </summary>
    public class BottomNavigationViewModel : ScreenViewModel
    {
        private int _commonCounter;
        private readonly ILoginManager _loginManager;

        public BottomNavigationViewModel(Cart cart, IAdminContext adminContext, WaitListProducts waitListProducts, ILoginManager loginManager)
        {
            _loginManager = loginManager;
            BasketItemCount = cart.ItemsChanged
                .Select(_ => cart.TotalItemsQty)
                .StartWith(cart.TotalItemsQty)
                .DistinctUntilChanged();

            // An empty cart shows the tab's own title instead of a sum.
            BasketSum = cart.ItemsChanged
                .Select(_ => cart.Items.Any() ? $"{cart.Total:C0}" : null)
                .StartWith(cart.Items.Any() ? $"{cart.Total:C0}" : null)
                .DistinctUntilChanged();

            OffersItemCount = adminContext.PromotionsChanged
                .Select(_ => adminContext.CountOfNewMyOffers)
                .StartWith(adminContext.CountOfNewMyOffers)
                .DistinctUntilChanged();

            CommonCounter = waitListProducts.ProductsCountInWaitList;
            waitListProducts.OnProductsCountInWaitListChanged += (_, count) => CommonCounter = count;
        }

        public UICommand ShowSProfileCommand { get; } = new();

        public IObservable<int> BasketItemCount { get; }

        public IObservable<string> BasketSum { get; }

        public IObservable<int> OffersItemCount { get; }

        public int CommonCounter
        {
            get => _commonCounter;
            private set => Set(ref _commonCounter, value);
        }

        /// <summary>
        /// After "Перейти в профиль" at sign-up the tabs open on the profile, which clears the flag.
        /// </summary>
        public override Task OnResumed()
        {
            if (_loginManager.ShouldNavigateToProfile)
                ShowSProfileCommand.Trigger();
            return base.OnResumed();
        }

        public void OnClicked(TabbarItem previousItem, TabbarItem item)
        {
            AppAnalytics.Firebase.ButtonClick($"tabbar_tap_on_{item.ToString().ToLowerInvariant()}");
        }

        public enum TabbarItem
        {
            Home,
            Catalog,
            Cart,
            Cashback,
            Profile
        }
    }
}
