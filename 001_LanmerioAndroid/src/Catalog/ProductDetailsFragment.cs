/*
 * Shows one product's details and binds them to a ProductDetailsViewModel. OnCreate subscribes the
 * view model's navigation commands with this fragment as their lifetime, so they survive view
 * recreation. OnViewCreated looks up the views, sets up the lists and the image pager, and binds
 * view-model properties and click handlers in one EBinding whose lifetime is ViewLifecycleOwner.
 * The fragment also listens to the info tabs: position 0 shows the characteristics list and any
 * other position shows the description. The view fields stay null until OnViewCreated runs, and
 * OnTabSelected dereferences them with the null-forgiving operator.
 */
using Lanmerio.Common.Extensions;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Recommendations;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Deeplinks;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Android.Reviews;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Reviews;
using Me.Relex.CircleIndicatorLib;
using CSharpFunctionalExtensions;
using Google.Android.Material.Tabs;
using Android.Runtime;
using EBind;

namespace Lanmerio.Android.Catalog
{
    internal sealed partial class ProductDetailsFragment :
        BaseToolbarFragment<ProductDetailsViewModel>,
        TabLayout.IOnTabSelectedListener
    {
        private const float FirstInfoTabEndMargin = 12f;

        /// <summary>
        /// Used in OnCreate to resolve the view model's cart link when the open-cart command fires.
        /// </summary>
        private readonly IDeeplinkManager _deeplinkManager;
        private readonly FragmentFactory _fragmentFactory;

        /// <summary>
        /// Layout resource the base fragment uses for this screen.
        /// </summary>
        protected override int LayoutId => Resource.Layout.fragment_product;

        /// <summary>
        /// View references filled in OnViewCreated and null before it; later code treats them as
        /// non-null with the ! operator.
        /// </summary>
        private View? _recommendationsExtraSpacer;
        private RecyclerView? _reviewsList;
        private TextView? _descriptionLabel;
        private TextView? availableInShopLabel;
        private RecyclerView? _characteristicList;
        private TextView? _allCharacteristicsButton;
        private RecyclerView? _availableShopsList;
        private ImageView? _favoriteButton;
        private ProductRateView? _productRateView;
        private View? _smallRateLayout;
        private ImageView? _smallRateStarView;
        private TextView? _smallRateRatingTextView;
        private TextView? _smallRateReviewCountTextView;
        private ImageView? _chevronImageDown;

        private TabLayout.Tab? _descriptionTab;
        /// <summary>
        /// Reset to false in every OnViewCreated so that a new view does not inherit state from a
        /// destroyed one.
        /// </summary>
        private bool _favoritesBound;
        private bool _availableshopsclicked = false;
        /// <summary>
        /// Makes the base toolbar fragment show a navigation button.
        /// </summary>
        protected override bool HasNavigationButton() => true;

        /// <summary>
        /// The base class gets a factory, not a view model: it reads the
        /// ProductDetailsViewModel.Parameter from the fragment's navigation arguments and passes it
        /// to newViewModel. RequireNavParam implies the fragment must be given that parameter
        /// before the view model is built.
        /// </summary>
        public ProductDetailsFragment(
            Func<ProductDetailsViewModel.Parameter, ProductDetailsViewModel> newViewModel,
            IDeeplinkManager deeplinkManager,
            FragmentFactory fragmentFactory)
            : base((thisFragment)=>newViewModel(thisFragment.RequireNavParam<ProductDetailsViewModel.Parameter>()))
        {
            _deeplinkManager = deeplinkManager;
            _fragmentFactory = fragmentFactory;
        }

        #region Notification
        /// <summary>
        /// View references for the wait-list block, which is offered while the product is out of
        /// stock; assigned in OnViewCreated.
        /// </summary>
        private TextView? _notifyWhenGoodsArriveLabel;
        private AppCompatButton? _subscribeProductButton;
        /// <summary>
        /// Cleared alongside _favoritesBound on each view creation.
        /// </summary>
        private bool _waitListBound;
        #endregion


        /// <summary>
        /// Tab position 0 is the characteristics tab and every other position is the description.
        /// For example, selecting position 1 hides the characteristics list, shows the description
        /// label, and makes the all-characteristics button invisible whatever the view model says.
        /// </summary>
        public void OnTabSelected(TabLayout.Tab? tab)
        {
            // The button needs both the view-model flag and position 0; the EBinding checks the
            // same two conditions through the list's visibility.
            _allCharacteristicsButton!.Visibility = (ViewModel.AllCharacteristicsButtonVisible && tab!.Position == 0).ToInvisibleVisibility();
            _characteristicList!.SetVisibility(tab!.Position == 0);
            _descriptionLabel!.SetVisibility(tab.Position != 0);
        }
        /// <summary>
        /// Empty because the listener interface requires it; reselection changes nothing.
        /// </summary>
        public void OnTabReselected(TabLayout.Tab? tab)
        {

        }

        /// <summary>
        /// Empty for the same reason; OnTabSelected already sets every affected view.
        /// </summary>
        public void OnTabUnselected(TabLayout.Tab? tab)
        {

        }

        /// <summary>
        /// These subscriptions use the fragment itself as their lifetime, so they are not repeated
        /// when only the view is rebuilt.
        /// </summary>
        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.NavigateToCategoryCommand.SafeSubscribe(NavigateToCategory, this);

            ViewModel.NavigateToProductsByBrandCommand.SafeSubscribe(NavigateToProductsByBrand, this);

            // The cart command is subscribed through PerformDebouncingTask rather than
            // SafeSubscribe. The empty Subscribe starts the pipeline, and its disposal is tied to
            // the fragment.
            ViewModel.OpenCartCommand.PerformDebouncingTask(_ => _deeplinkManager.ResolveDeeplink(this, ViewModel.LinkToCart))
                .Subscribe()
                .AutoDisposeOnDestroy(this);

            // Closing pops the parent fragment manager's back stack rather than navigating to a
            // specific screen.
            ViewModel.CloseProductDetailsCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStack(), this);

            ViewModel.OpenInternalDocumentCommand.SafeSubscribe(NavigateTo<InfoPageFragment, InfoPageViewModel.Parameter>, this);

            // External URLs open in the system browser; internal documents go to InfoPageFragment
            // instead.
            ViewModel.OpenPageInBrowserCommand.SafeSubscribe(url => LaunchSystemBrowser(url), this);

            ViewModel.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, this);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Locals found with ! are views the code treats as present in the layout; the bindings
            // below capture them.
            var titleLabel = view.FindViewById<TextView>(Resource.Id.productTitleLabel)!;
            var priceLabel = view.FindViewById<TextView>(Resource.Id.productPriceLabel)!;
            var oldPriceLabel = view.FindViewById<TextView>(Resource.Id.productOldPriceLabel)!;
            var stockLabel = view.FindViewById<TextView>(Resource.Id.productStockLabel)!;
            var addToCartButton = view.FindViewById<Button>(Resource.Id.productAddToCartButton)!;
            var changeQtyLayout = view.FindViewById<View>(Resource.Id.productChangeQtyLayout)!;
            var decreaseButton = view.FindViewById<View>(Resource.Id.productDecreaseButton)!;
            var qtyLabel = view.FindViewById<TextView>(Resource.Id.productQtyLabel)!;
            var increaseButton = view.FindViewById<View>(Resource.Id.productIncreaseButton)!;
            var infoTabs = view.FindViewById<TabLayout>(Resource.Id.productInfoTabs)!;
            var availableShopsButton = view.FindViewById<View>(Resource.Id.availableShopsButton)!;
            var imagesPager = view.FindViewById<ViewPager2>(Resource.Id.productImagesPager)!;
            var imagesIndicator = view.FindViewById<CircleIndicator>(Resource.Id.productImagesIndicator)!;

            _descriptionLabel = view.FindViewById<TextView>(Resource.Id.descriptionLabel);
            _characteristicList = view.FindViewById<RecyclerView>(Resource.Id.characteristicList);
            _allCharacteristicsButton = view.FindViewById<TextView>(Resource.Id.allCharacteristicsButton);
            availableInShopLabel = view.FindViewById<TextView>(Resource.Id.availableInShopLabel);
            _chevronImageDown = view.FindViewById<ImageView>(Resource.Id.chevronImageDown);
            _availableShopsList = view.FindViewById<RecyclerView>(Resource.Id.availableShopsList);
            _favoriteButton = view.FindViewById<ImageView>(Resource.Id.favoriteButton);
            _smallRateLayout = view.FindViewById<View>(Resource.Id.smallRateLayout);
            _smallRateStarView = view.FindViewById<ImageView>(Resource.Id.smallRateStarView);
            _smallRateRatingTextView = view.FindViewById<TextView>(Resource.Id.smallRateRatingTextView);
            _smallRateReviewCountTextView = view.FindViewById<TextView>(Resource.Id.smallRateReviewCountTextView);
            _productRateView = view.FindViewById<ProductRateView>(Resource.Id.productRateView);
            _reviewsList = view.FindViewById<RecyclerView>(Resource.Id.reviewsList);
            _recommendationsExtraSpacer = view.FindViewById<View>(Resource.Id.recommendationsExtraSpacer);
            _notifyWhenGoodsArriveLabel = view.FindViewById<TextView>(Resource.Id.notifyWhenGoodsArriveLabel);
            _subscribeProductButton = view.FindViewById<AppCompatButton>(Resource.Id.subscribeProductButton);
            // Both flags are reset here because the view and its buttons are new on every call.
            _favoritesBound = false;
            _waitListBound = false;

            // The tab listener is added only after the tabs have been configured.
            ConfigureGluings(view);
            ConfigureModifications(view);
            ConfigureInfoTabsLayout(infoTabs);
            infoTabs.AddOnTabSelectedListener(this);

            // The available-shops list starts hidden.
            _availableShopsList!.SetLayoutManager(new LinearLayoutManager(Context));
            _availableShopsList.SetVisibility(false);

            // The adapter draws rows from the observable ViewModel.Characteristics, and
            // OnBindCharacteristic fills each cell.
            _characteristicList!.SetLayoutManager(new LinearLayoutManager(Context));
            _characteristicList.SetAdapter(new ObservableRecyclerAdapter<CharacteristicItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_Characteristic,
                DataSource = ViewModel.Characteristics,
                BindViewHolderDelegate = OnBindCharacteristic
            });

            // SetupBannerPager returns the pager adapter and an auto-scroller. The scroller's Stop
            // is wrapped in a disposable tied to the view lifecycle, so scrolling ends with the
            // view.
            var (imagesAdapter, imagesScroller) = SetupBannerPager(imagesPager, view.FindViewById<TouchListenerViewGroup>(Resource.Id.productImagesTouchListener)!, imagesIndicator);
            Disposable.Create(imagesScroller.Stop).AutoDisposeOnDestroy(ViewLifecycleOwner);
            // The recommendations view shares this view model and its Recommendations child and
            // lives as long as the current view.
            view.FindViewById<RecommendationsView>(Resource.Id.productRecommendationsView)!.Setup(ViewModel, ViewModel.Recommendations, ViewLifecycleOwner, null);
            // Tapping a recommended product pushes another ProductDetailsFragment with that
            // product's parameter.
            ViewModel.Recommendations.NavigateToProductCommand.SafeSubscribe(NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>, ViewLifecycleOwner);

            // These subscriptions use ViewLifecycleOwner, unlike the ones in OnCreate, so each new
            // view subscribes afresh.
            ViewModel.OpenReviewsCommand.SafeSubscribe(NavigateToReviews, ViewLifecycleOwner);
            ViewModel.NavigateToProductCommand.SafeSubscribe(OpenProductDetails, ViewLifecycleOwner);
            ViewModel.NavigateToAddReviewCommand.SafeSubscribe(p => NavigateTo<AddReviewFragment, AddReviewViewModel.Parameter>(p, true), ViewLifecycleOwner);

            // Lambdas of the form a == b copy the view-model value into the view whenever it
            // changes. Lambdas that call a method re-run when the view-model values they read
            // change. Triples bind a view's Click event to an action. The all-characteristics
            // visibility also reads the list's own visibility, so it matches what OnTabSelected
            // sets. The subscribe button shows only when the product is out of stock. The whole
            // binding is disposed with the view lifecycle.
            new EBinding
            {
                () => ToolbarTitle == ViewModel.Title,
                () => titleLabel.Text == ViewModel.Title,
                () => priceLabel.Text == ViewModel.Price,
                () => oldPriceLabel.Text == ViewModel.OldPrice,
                () => oldPriceLabel.SetVisibility(!string.IsNullOrEmpty(ViewModel.OldPrice)),
                () => stockLabel.Text == ViewModel.StockInfo,
                () => UpdateStockAndPriceColors(ViewModel.ProductInStock, priceLabel, stockLabel),
                () => addToCartButton.Text == ViewModel.AddToCartButtonTitle,
                () => addToCartButton.Enabled == ViewModel.CanAddToCart,
                () => changeQtyLayout.SetVisibility(ViewModel.IsChangeQtyVisible),
                () => qtyLabel.Text == ViewModel.ItemsInCartCountPresentation,
                () => _descriptionLabel.Text == ViewModel.Description,
                () => _allCharacteristicsButton.Text == ViewModel.AllCharacteristicsString,
                () => _allCharacteristicsButton.Visibility == (ViewModel.AllCharacteristicsButtonVisible && _characteristicList.Visibility == ViewStates.Visible).ToInvisibleVisibility(),
                () => availableShopsButton.SetVisibility(ViewModel.IsBlockShopsAvailable),
                () => _notifyWhenGoodsArriveLabel.Text == ViewModel.NotifyWhenGoodsArriveText,
                () => ConfigureReviewViews(ViewModel.Rate, ViewModel.Reviews),
                () => BindFavoriteButton(ViewModel.FavoritesButtonViewModel),
                () => OnSubscribeProductButtonClicked(ViewModel.WaitListButtonViewModel),
                () => ChangeAvailableShopsColor(ViewModel.AvailableShopsForPickup),
                () => ReceiveAvailableShopsList(ViewModel.AvailableShops),
                () => SyncBanners(ViewModel.ImageUrls, imagesPager, imagesAdapter, imagesIndicator),
                () => _subscribeProductButton!.SetVisibility(!ViewModel.ProductInStock),
                () => _productRateView!.ShowAllReviewsButton.Text == ViewModel.ShowAllReviewsButtonTitle,
                () => _productRateView!.AddReviewButton.Text == ViewModel.AddReviewButtonTitle,
                { addToCartButton, nameof(View.Click), ViewModel.AddToCart },
                { increaseButton, nameof(View.Click), ViewModel.AddOneItemToCart },
                { decreaseButton, nameof(View.Click), ViewModel.RemoveOneItemFromCart },
                { availableShopsButton, nameof(View.Click), AvailableShopsButtonClicked },
                { _allCharacteristicsButton, nameof(View.Click), ViewModel.ShowAllCharacteristicsCommand.Trigger },
                { _productRateView!.ShowAllReviewsButton, nameof(View.Click), () => ViewModel.NavigateToReviews() },
                { _productRateView!.AddReviewButton, nameof(View.Click), ViewModel.AddReviewCommand.Trigger },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }
    }
}
