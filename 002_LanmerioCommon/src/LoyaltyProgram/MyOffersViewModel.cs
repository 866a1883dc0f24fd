/*
 * Drives the My Offers screen. Start sets NotRegistered for a signed-out user. Otherwise it ties
 * the new-offers counter to the admin context's promotions and loads the banner list, which moves
 * State from Loading to Content or Empty. A banner tap goes through OnBannerClicked, which records
 * the offer as viewed, refreshes the counter and raises one of two navigation commands for the
 * view to follow. BannerList, State and NewOffersCountText change only through their private
 * setters, which notify bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Home;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Promotions;

namespace Lanmerio.Common.LoyaltyProgram
{
    /// <summary>
    /// The user's personal offers: the promotions placed in the MyOffers position. An offer
    /// counts as new until it is opened; a user who is not signed in is offered to join instead.
    /// </summary>
    public class MyOffersViewModel : ScreenViewModel
    {
        public enum VisualState
        {
            Loading,
            Content,
            Empty,
            NotRegistered
        }

        private readonly IAdminContext _adminContext;
        private readonly IUserContext _userContext;

        /// <summary>
        /// Starts as Loading, so the view shows progress until Start decides the state.
        /// </summary>
        private VisualState _state = VisualState.Loading;
        /// <summary>
        /// Empty rather than null, so HasBanners can be read before any load.
        /// </summary>
        private IReadOnlyList<BannerItemViewModel> _bannerList = Array.Empty<BannerItemViewModel>();
        private string _newOffersCountText = string.Empty;

        public MyOffersViewModel(IAdminContext adminContext, IUserContext userContext)
        {
            _adminContext = adminContext;
            _userContext = userContext;
        }

        protected override string ScreenName => "my_offers";

        public string Title => "Мои предложения";

        public string EmptyTitle => "Предложений пока нет";

        public string EmptyDescription => "Здесь появятся персональные предложения для вас";

        public UICommand<PromotionViewModel.Parameter> OpenPromotionDetailsCommand { get; } = new();

        public UICommand<Deeplink> OpenDeeplinkCommand { get; } = new();

        public VisualState State
        {
            get => _state;
            private set => Set(ref _state, value);
        }

        public IReadOnlyList<BannerItemViewModel> BannerList
        {
            get => _bannerList;
            private set
            {
                // HasBanners is computed from the list, so its change is raised by hand whenever
                // Set reports a new value.
                if (Set(ref _bannerList, value))
                    RaisePropertyChanged(nameof(HasBanners));
            }
        }

        public bool HasBanners => BannerList.Count > 0;

        public string NewOffersCountText
        {
            get => _newOffersCountText;
            private set => Set(ref _newOffersCountText, value);
        }

        public override async Task Start()
        {
            await base.Start();

            // A signed-out user gets neither the subscription nor a load, so the list stays empty.
            if (!_userContext.Authorized)
            {
                State = VisualState.NotRegistered;
                return;
            }

            // The count follows the promotions: opening an offer here or elsewhere updates it.
            _adminContext.OnPropertyChanges(x => x.Promotions)
                .StartWith(_adminContext.Promotions)
                .Subscribe(_ => UpdateNewOffersCount())
                .AddTo(CloseDisposable);

            await LoadOffers();
        }

        public void OnBannerClicked(BannerItemViewModel banner)
        {
            // The id is saved before the banner refresh and the count, so both of them read the
            // context after the save.
            _adminContext.SaveViewedMyOfferId(banner.Id);
            banner.Update();
            UpdateNewOffersCount();

            // Catalog promotions open their deeplink, if they have one; the others open the
            // promotion screen.
            if (banner.PromotionKind == PromotionKind.Catalog)
            {
                // A catalog promotion without a deeplink does nothing on tap; a missing deeplink
                // id becomes an empty string.
                if (banner.Deeplink.HasValue)
                    OpenDeeplinkCommand.Trigger(new Deeplink(banner.Deeplink.Value, banner.DeeplinkId ?? string.Empty));
            }
            else
            {
                OpenPromotionDetailsCommand.Trigger(new PromotionViewModel.Parameter(banner.Id));
            }
        }

        public void RunTask(Task task)
        {
            // Lets the view start a task without awaiting it.
            task.SafeFireAndForget();
        }

        private async Task LoadOffers()
        {
            State = VisualState.Loading;

            var promotionsResult = await _adminContext.GetPromotions();
            // A failed request shows the Empty state, the same as having no offers, and keeps the
            // previous list.
            if (promotionsResult.IsFailure)
            {
                State = VisualState.Empty;
                return;
            }

            // Only promotions placed in the MyOffers position become banners.
            BannerList = promotionsResult.Value
                .Where(p => p.Positions.Contains(Position.MyOffers))
                .Select(p => new BannerItemViewModel(p, _adminContext))
                .ToList();

            State = HasBanners ? VisualState.Content : VisualState.Empty;
        }

        /// <summary>
        /// Same wording as the loyalty tab: "1 новое", "5 новых"; nothing when there are none.
        /// </summary>
        private void UpdateNewOffersCount()
        {
            var count = _adminContext.CountOfNewMyOffers;
            // For example, 1 and 21 give "1 новое" and "21 новое"; 11 ends in 11, so it gives "11
            // новых"; 5 gives "5 новых".
            NewOffersCountText = count is 0
                ? string.Empty
                : $"{count} нов{(count % 10 is 1 && count % 100 is not 11 ? "ое" : "ых")}";
        }
    }
}
