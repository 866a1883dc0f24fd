/*
 * Screen model for a product's full review list. It is built either from a product already in
 * hand, with its rate, reviews and an optional selected review, or from a product code alone. In
 * the code-only case Start loads details and reviews in parallel. Adding a review first checks
 * login, then asks the review-check service, and only then triggers navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Reviews.Model;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Reviews;
using AsyncAwaitBestPractices;
using Newtonsoft.Json;
using PropertyChanged;

namespace Lanmerio.Common.Ecom.Reviews.ViewModels
{
    public class ProductReviewsViewModel : ScreenViewModel
    {
        public enum VisualState { Default, InProgress, Error }
        /// <summary>
        /// Navigation argument. The parameterless JsonConstructor lets it be deserialized.
        /// </summary>
        public class Parameter
        {
            [JsonConstructor]
            public Parameter()
            {
            }

            public Parameter(Product product, Rate rate, List<Review> reviews, Review selectedReview)
            {
                Product = product;
                Rate = rate;
                Reviews = reviews;
                SelectedReview = selectedReview;
                // A product without a code yields an empty string here; the product itself must be
                // non-null.
                ProductCode = product.Code ?? string.Empty;
            }

            public Parameter(string code)
            {
                ProductCode = code;
            }

            public Product Product;
            public Rate Rate { get; set; }
            public Review SelectedReview { get; set; }
            public List<Review> Reviews { get; set; } = new List<Review>();
            public string ProductCode { get; set; }
            /// <summary>
            /// No constructor sets this. It selects the offline channel when checking whether a
            /// review may be added.
            /// </summary>
            public bool OfflinePurchase { get; set; }
        }
        
        readonly ReviewCheckAddingService _reviewCheckAddingService;
        readonly IEcomContext _ecomContext;
        readonly IProductsRepository _productsRepository;
        private readonly IUserContext _userContext;
        private readonly ILoginManager _loginManager;

        public UICommand<ReviewDetailsViewModel.Parameter> OpenReviewDetailsCommand { get; } = new UICommand<ReviewDetailsViewModel.Parameter>();
        /// <summary>
        /// Runs AddReview through the subscription set up in the constructor.
        /// NavigateToAddReviewCommand fires only when that check passes.
        /// </summary>
        public UICommand<AddReviewViewModel.Parameter> AddReviewCommand { get; } = new UICommand<AddReviewViewModel.Parameter>();
        public UICommand<AddReviewViewModel.Parameter> NavigateToAddReviewCommand { get; } = new UICommand<AddReviewViewModel.Parameter>();
        
        
        public ProductReviewsViewModel(Parameter parameter,
            ReviewCheckAddingService reviewCheckAddingService,
            IEcomContext ecomContext,
            IProductsRepository productsRepository,
            IUserContext userContext,
            ILoginManager loginManager)
        {
            Product = parameter.Product;
            ProductCode = parameter.ProductCode ?? string.Empty;
            Rate = parameter.Rate;
            OfflinePurchase = parameter.OfflinePurchase;
            // The incoming list is copied into a range collection, so LoadProductDetail can
            // replace its contents in place.
            Reviews = new ObservableRangeCollection<Review>(parameter.Reviews);
            
            if (parameter.SelectedReview != null)
            {
                // The selected review is matched by ExternalId, and First throws when there is no
                // match, so SelectedReview must come from Reviews. InitialReviewIndex stays 0 when
                // no review is selected.
                var review = parameter.Reviews.First(r => r.ExternalId == parameter.SelectedReview.ExternalId);
                InitialReviewIndex = parameter.Reviews.IndexOf(review);
            }
            
            _reviewCheckAddingService = reviewCheckAddingService;
            _ecomContext = ecomContext;
            _productsRepository = productsRepository;
            _userContext = userContext;
            _loginManager = loginManager;

            AddReviewCommand
                .PerformDebouncingTask(AddReview)
                .Subscribe()
                .AddTo(CloseDisposable);
        }
        
        public string ProductCode { get; private set; }

        public Product Product { get; private set; }
        public bool OfflinePurchase { get; private set; }
        public Rate Rate { get; private set; }
        public ObservableRangeCollection<Review> Reviews { get; private set; }
        public int InitialReviewIndex { get; private set; }
        /// <summary>
        /// Moves to InProgress while LoadProductDetail runs, then to Default on success or Error if
        /// either request fails.
        /// </summary>
        public VisualState State { get; private set; } = VisualState.Default;
        
        /// <summary>
        /// DependsOn makes a change to Product also raise a change notification for this property.
        /// </summary>
        [DependsOn(nameof(Product))]
        public AddReviewViewModel.Parameter AddReviewNavigationParameter => new AddReviewViewModel.Parameter(Product);

        public string AddReviewButtonTitle => "Написать отзыв";
        public string Title => "Все отзывы";
        public string ReviewCountString => $"{Rate?.ReviewsCount ?? 0}";
        public bool IsAuthorized => _userContext.Authorized;
        
        [DependsOn(nameof(Product))]
        public bool ReviewingIsAllowed => (Product?.ReviewingIsAllowed ?? false) && IsAuthorized;

        async Task AddReview()
        {
            // Users who are not logged in get the login flow instead. The login call is not
            // awaited, and the method returns at once.
            if (!_userContext.Authorized)
            {
                _loginManager.LoginAsync(false, true);
                return;
            }
            
            // Offline purchases check the Offline channel, all others the Online channel. A null
            // Product sends a null GimaId.
            var isReviewAllowed = await _reviewCheckAddingService.CanAddReview(Product?.GimaId, OfflinePurchase ? Channel.Offline : Channel.Online);
            if (isReviewAllowed)
            {
                NavigateToAddReviewCommand.Trigger(new AddReviewViewModel.Parameter(Product));
            }
        }

        public override async Task Start()
        {
            await base.Start();
            
            // Product is null when the screen was opened by code alone, so the data is fetched
            // here.
            if (Product == null)
            {
                await LoadProductDetail();
            }
        }

        public void Retry()
        {
            LoadProductDetail().SafeFireAndForget();
        }

        async Task LoadProductDetail()
        {
            State = VisualState.InProgress;
            // The product details request needs the active store's Id, while reviews are fetched
            // by code only.
            var regionId = _ecomContext.ActiveStore.Id;
            var productTask = _productsRepository.GetProductDetailAsync(productCode: ProductCode, storeId: regionId);
            var reviewsTask = _productsRepository.GetProductReviewsAsync(productCode: ProductCode);
            
            // Both requests run at once. Unless both succeed, the old data stays and State becomes
            // Error.
            await Task.WhenAll(productTask, reviewsTask);

            if (productTask.Result.IsSuccess && reviewsTask.Result.IsSuccess)
            {
                State = VisualState.Default;

                Reviews.ReplaceRange(reviewsTask.Result.Value);
                var product = productTask.Result.Value;
                Product = product;
                // The rate comes from the fetched product and replaces any rate passed in the
                // parameter.
                Rate = product.Rate;
                RaisePropertyChanged(nameof(ReviewingIsAllowed));
            }
            else
            {
                State = VisualState.Error;
            }
        }
    }
}
