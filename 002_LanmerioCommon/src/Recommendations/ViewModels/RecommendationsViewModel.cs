/*
 * Loads recommendation sections for a screen and exposes them as a bindable collection, along with
 * streams for product navigation and "show all". A caller first calls Setup to pass in the
 * disposables list and the owning screen model, then calls Load with a request. Load asks the
 * recommendation service for each section's algorithm, builds up to ten item view models per
 * section through the injected factory, and then updates Sections on the main thread. The last
 * request is kept so ReloadFromBackground can repeat it. The view reports section views, item taps
 * and show-all taps through Viewed, Clicked and ShowAll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Recommendations.Models;
using AsyncAwaitBestPractices;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Recommendations.ViewModels
{
    public sealed class RecommendationsViewModel: INotifyPropertyChanged
    {
        private const string Tag = nameof(RecommendationsViewModel);
        /// <summary>
        /// Each section gets at most this many item view models, but it still keeps the full
        /// product array for ShowAll. For example, 25 products give 10 view models and a true
        /// "more" flag.
        /// </summary>
        private const int PreviewCount = 10;

        private readonly ILogService _logService;
        private readonly IInfoMessageService _messageService;
        private readonly IRecommendationService _recommendations;
        /// <summary>
        /// Called with the product, the section identifier and the disposables list given to Setup.
        /// </summary>
        private readonly Func<Product, string, ICollection<IDisposable>, RecomProductItemViewModel> _viewModelFactory;
        private readonly Subject<StaticProductListViewModel.Parameter> _showSubject = new Subject<StaticProductListViewModel.Parameter>();
        private readonly Subject<ProductDetailsViewModel.Parameter> _navigateSubject = new Subject<ProductDetailsViewModel.Parameter>();
        private readonly IRecommendationsManager _recommendationsManager;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This field and _viewModel are set only by Setup, and Load and LoadSections both use
        /// them, so Setup must run before Load.
        /// </summary>
        private ICollection<IDisposable> _closeDisposables;
        private ScreenViewModel _viewModel;
        /// <summary>
        /// Stored by Load so that ReloadFromBackground can run the same request again.
        /// </summary>
        private LoadRequest _loadRequest;


        public UICommand<ProductReviewsViewModel.Parameter> OpenReviewsCommand { get; } = new UICommand<ProductReviewsViewModel.Parameter>();

        private UICommand<ProductItemViewModel> _showQtyDialogCommand = new UICommand<ProductItemViewModel>();

        public RecommendationsViewModel(
            ILogService logService,
            IInfoMessageService messageService,
            IRecommendationService recommendations,
            Func<Product, string, ICollection<IDisposable>, RecomProductItemViewModel> viewModelFactory,
            IRecommendationsManager recommendationsManager)
        {
            _logService = logService;
            _messageService = messageService;
            _recommendations = recommendations;
            _viewModelFactory = viewModelFactory;
            _recommendationsManager = recommendationsManager;

            Sections = new ObservableRangeCollection<SectionItemViewModel>();
        }


        public ObservableRangeCollection<SectionItemViewModel> Sections { get; }

        public bool HasItems => Sections.Count > 0;

        /// <summary>
        /// Each show-all parameter passes through Debounce(300) before subscribers see it, and the
        /// same holds for navigation below.
        /// </summary>
        public IObservable<StaticProductListViewModel.Parameter> ShowAllCommand => _showSubject.Debounce(300);

        public IObservable<ProductDetailsViewModel.Parameter> NavigateToProductCommand => _navigateSubject.Debounce(300);

        public UICommand<ProductItemViewModel> ShowQtyDialogCommand
        {
            get => _showQtyDialogCommand;
            set
            {
                // Assigning the same command again returns early, so no PropertyChanged is raised
                // for it.
                if (Equals(_showQtyDialogCommand, value))
                {
                    return;
                }
                _showQtyDialogCommand = value;
                RaisePropertyChanged(nameof(ShowQtyDialogCommand));
            }
        }

        internal RecommendationsViewModel Setup(ICollection<IDisposable> closeDisposables, ScreenViewModel viewModel)
        {
            _closeDisposables = closeDisposables;
            _viewModel = viewModel;
            
            return this;
        }

        internal async Task Load(LoadRequest loadRequest)
        {
            _loadRequest = loadRequest;
            // Registers this instance and the screen model with the recommendations manager on
            // every call to Load.
            _recommendationsManager.SaveCurrentRecommendations(this, _viewModel);

            if (loadRequest == null)
            {
                throw new ArgumentNullException(nameof(loadRequest));
            }

            var mode = loadRequest.Mode;
            var requests = loadRequest.Sections;
            var showShevronButton = loadRequest.ShowShevronButton;

            // A request with no sections is rejected with ArgumentException.
            if (requests.Length == 0)
            {
                throw new ArgumentException("Load request can not be empty");
            }

            // In ReplaceExisting mode the old sections are cleared before the service calls start,
            // and the new ones are appended with AddRange afterwards. In any other mode the old
            // sections stay visible until ReplaceRange swaps them in one step.
            if (mode == RefreshMode.ReplaceExisting && HasItems)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Sections.Clear());
            }

            var sections = await LoadSections(requests, showShevronButton);
            if (sections.Count > 0)
            {
                if (mode == RefreshMode.ReplaceExisting)
                {
                    await MainThread.InvokeOnMainThreadAsync(() => Sections.AddRange(sections));
                }
                else
                {
                    await MainThread.InvokeOnMainThreadAsync(() => Sections.ReplaceRange(sections));
                }
            }
            else if (HasItems)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Sections.Clear());
            }

            // HasItems is computed from Sections, so its change has to be raised by hand after
            // each load.
            RaisePropertyChanged(nameof(HasItems));
        }

        private async Task<List<SectionItemViewModel>> LoadSections(IReadOnlyCollection<RecommendationSection> requests, bool showShevronButton)
        {
            // Sections are fetched one after another, and the result keeps the request order, with
            // skipped sections left out.
            var blocks = new List<SectionItemViewModel>(requests.Count);

            foreach (var request in requests)
            {
                var found = await _recommendations.Get(request.Algorithm);
                if (found.IsFailure)
                {
                    var error = found.Error;
                    // A NoDataError drops the section silently. Any other failure is logged as an
                    // error and the section is skipped as well, so a single bad algorithm never
                    // aborts the whole load.
                    if (error is NoDataError)
                    {
                        continue;
                    }
                    var errorStr = error.ToString();
                    var message = $"Нет рекомендаций для отображения. Алгоритм - {request.Algorithm.Name}, блок - {request.Identifier}, причина - {errorStr}";
                    _logService.Log(Tag, message, LogLevel.Error, LogType.ApiRequest, SystemType.RocketRetail);
                    continue;
                }

                var products = found.Value;
                var viewModels = products
                                 .Take(PreviewCount)
                                 .Select(x => _viewModelFactory(x, request.Identifier, _closeDisposables))
                                 .ToArray();

                // The "more" flag is true only when the product count exceeds PreviewCount, while
                // the section still receives every product.
                blocks.Add(new SectionItemViewModel(request.Title, request.Identifier, products, viewModels, products.Length > PreviewCount, showShevronButton));
            }

            return blocks;
        }

        public void ReloadFromBackground()
        {
            // The call is not awaited, so exceptions go to SafeFireAndForget rather than to the
            // caller. It reuses the request stored by the last Load.
            Load(_loadRequest).SafeFireAndForget();
        }

        public void Viewed(SectionItemViewModel viewModel)
        {
            // Only records an analytics event keyed by the section id.
            AppAnalytics.RocketRetail.RecommendationBlockViewed(viewModel.Id);
        }
        
        public void Clicked(SectionItemViewModel block, ProductItemViewModel itemViewModel)
        {
            AppAnalytics.RocketRetail.RecommendationTap(itemViewModel.Product, block.Id);
            // Records the tap against the section id, then emits a details parameter built from
            // the product code, with null as its second argument.
            _navigateSubject.OnNext(new ProductDetailsViewModel.Parameter(itemViewModel.Product.Code, null));
        }

        public void ShowAll(SectionItemViewModel block)
        {
            // Passes every product of the section, not just the preview items, along with the
            // section title.
            _showSubject.OnNext(new StaticProductListViewModel.Parameter(block.Title, block.Products, StaticProductListViewModel.CameFrom.RocketRetail));
        }

        public void Clear()
        {
            // Unlike Load, this runs on the calling thread and raises no HasItems change.
            Sections.Clear();
        }

        private void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
