/*
 * Loads the promotions for the sales and news screen and exposes them with a visual state and a
 * count. On resume it follows the active store, starting with the current one, and reloads on
 * every change. A load fetches promotions from the admin context, keeps those placed in the
 * promotions-news position and then sets SalesAndNewsList, NewOffersCountText and State. A tapped
 * item becomes either a deeplink command or a promotion-screen command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Promotions;
using Lanmerio.Common.UniversalLinks;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.Profile.SalesAndNews
{
    public class SalesAndNewsViewModel : ScreenViewModel, ISalesAndNewsSource
    {
        private readonly IEcomContext _ecomContext;
        private readonly IAdminContext _adminContext;
        private readonly IUniversalLinksService _universalLinksService;
        /// <summary>
        /// The last three names are aliases: DidLoaded equals Default, Loading equals InProgress
        /// and Error equals ErrorOrEmpty. Either name of a pair compares equal, and a switch cannot
        /// list both.
        /// </summary>
        public enum VisualState { Default, InProgress, ErrorOrEmpty, DidLoaded = Default, Loading = InProgress, Error = ErrorOrEmpty }
        
        private VisualState _state = VisualState.InProgress;
        private string _newOffersCountText = string.Empty;
        /// <summary>
        /// This text shows for both a failed load and an empty filtered list, since neither path
        /// sets another text.
        /// </summary>
        private string _errorOrEmptyDescription = "Для вас сейчас нет доступных акций";
        private ObservableRangeCollection<SalesAndNewsItemViewModel> _salesAndNewsList = new ();
        public UICommand<Deeplink> OpenDeeplinkCommand { get; private set; } = new ();
        public UICommand<PromotionViewModel.Parameter> OpenPromotionCommand { get; private set; } = new ();

        public SalesAndNewsViewModel(IEcomContext ecomContext, IAdminContext adminContext, 
            IUniversalLinksService universalLinksService)
        {
            _ecomContext = ecomContext;
            _adminContext = adminContext;
            _universalLinksService = universalLinksService;
        }
        
        public VisualState State
        {
            get => _state;
            private set
            {
                if (_state == value)
                {
                    return;
                }

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
        
        public string Title => "Акции и новости";

        public string NewOffersCountText
        {
            get => _newOffersCountText;
            private set
            {
                if (string.Equals(_newOffersCountText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _newOffersCountText = value;
                RaisePropertyChanged(nameof(NewOffersCountText));
            }
        }
        
        public string ErrorOrEmptyDescription
        {
            get => _errorOrEmptyDescription;
            private set
            {
                if (string.Equals(_errorOrEmptyDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                _errorOrEmptyDescription = value;
                RaisePropertyChanged(nameof(ErrorOrEmptyDescription));
            }
        }

        /// <summary>
        /// Its change is announced only from the SalesAndNewsList setter, not from
        /// UpdateSalesAndNews, which calls SetState on the existing collection.
        /// </summary>
        public bool HasSalesAndNews => SalesAndNewsList.Any();
        public ObservableRangeCollection<SalesAndNewsItemViewModel> SalesAndNewsList
        {
            get => _salesAndNewsList;
            private set
            {
                if (Equals(_salesAndNewsList, value))
                {
                    return;
                }

                _salesAndNewsList = value;
                RaisePropertyChanged(nameof(HasSalesAndNews));
                RaisePropertyChanged(nameof(SalesAndNewsList));
            }
        }

        /// <summary>
        /// The subscription is tied to PauseDisposable, so it ends at each pause and the next resume
        /// makes a new one.
        /// </summary>
        public override async Task OnResumed()
        {
            await base.OnResumed();
            // StartWith makes the first load run at once for the current store instead of waiting
            // for a change.
            _ecomContext
                .OnPropertyChanges(x => x.ActiveStore)
                .StartWith(_ecomContext.ActiveStore)
                .PerformDebouncingTask(_ => LoadSalesAndNews())
                .Subscribe()
                .AddTo(PauseDisposable);

            // This count is taken right after subscribing and shows the list as it stands; each
            // load that updates the list sets it again.
            NewOffersCountText = SalesAndNewsList.Count.ToString();
        }

        public void OnSalesOrNewsClicked(SalesAndNewsItemViewModel salesAndNewsItemViewModel)
        {
            // Catalog promotions open their deeplink and do nothing without one; every other kind
            // opens the promotion screen by Id.
            if (salesAndNewsItemViewModel.PromotionKind == PromotionKind.Catalog)
            {
                if (salesAndNewsItemViewModel.Deeplink.HasValue)
                {
                    OpenDeeplinkCommand.Trigger(new Deeplink(salesAndNewsItemViewModel.Deeplink.Value,
                        salesAndNewsItemViewModel.DeeplinkId ?? string.Empty));
                }
            }
            else
            {
                OpenPromotionCommand.Trigger(new PromotionViewModel.Parameter(salesAndNewsItemViewModel.Id));
            }
        }

        public void RunTask(Task task)
        {
            // The caller does not await the task. SafeFireAndForget from AsyncAwaitBestPractices
            // observes its exceptions, so they don't reach the caller.
            RunTaskAsync(task).SafeFireAndForget();
        }
        
        private async Task RunTaskAsync(Task task)
        {
            await task;
        }
        
        private async Task LoadSalesAndNews()
        {
            // The fetch starts before the state changes, so an already finished result can be
            // applied synchronously.
            var getPromotionsTask = _adminContext.GetPromotions();
            // State first drops to ErrorOrEmpty. If the task has already finished, the update sets
            // the final state directly, with no loading phase.
            State = VisualState.ErrorOrEmpty;
            if (getPromotionsTask.IsCompleted)
            {
                UpdateSalesAndNews(getPromotionsTask.Result);
            }
            else
            {
                State = VisualState.InProgress;
                // Also waiting on a one-second delay keeps InProgress visible for at least a
                // second: a reply in 200 ms still updates after about 1 s. A faulted task makes
                // this await throw, which leaves State at InProgress and the list unchanged.
                await Task.WhenAll(getPromotionsTask, Task.Delay(1000));
                UpdateSalesAndNews(getPromotionsTask.Result);
            }
        }

        private void UpdateSalesAndNews(
            CSharpFunctionalExtensions.Result<List<Promotion>, Base.Errors.Domain.DomainError> salesAndNewsResult)
        {
            // On failure the previous list and count stay as they were; only State changes.
            if (salesAndNewsResult.IsFailure)
            {
                State = VisualState.ErrorOrEmpty;
                return;
            }

            // Only promotions that list the PromotionsNews position are kept. If 2 of 5 promotions
            // qualify, the count text is '2' and State is Default; if none qualify, the count is
            // '0' and State is ErrorOrEmpty.
            var salesAndNews = salesAndNewsResult.Value.Where(b => b.Positions.Contains(Position.PromotionsNews))
                .Select(b => new SalesAndNewsItemViewModel(b, null)).ToList();
            SalesAndNewsList.SetState(salesAndNews);
            NewOffersCountText = SalesAndNewsList.Count.ToString();
            State = SalesAndNewsList.Any() ? VisualState.Default : VisualState.ErrorOrEmpty;
        }
        
    }
}
