/*
 * Binds the product details screen's list cells and side widgets: modification pickers with
 * horizontal value lists, an endless auto-scrolling banner pager, characteristic and shop rows,
 * favorites and review widgets, plus navigation to related screens. A picker cell builds an inner
 * adapter, and each value cell subscribes to its value's Selected and OnSelect streams. A
 * selection goes first to the parent picker and then to the fragment's view model. Cell
 * subscriptions go into the CompositeDisposable passed in for that cell. The banner setup returns
 * its adapter and auto-scroller, and SyncBanners later swaps in new URLs and jumps back to the
 * adapter's first item position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;

using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls.ZoomableImageSlider;
using Lanmerio.Android.Extensions;
using static System.Reactive.Linq.Observable;

using Lanmerio.Android.Profile;
using Lanmerio.Android.Profile.Favorites;
using Lanmerio.Android.Reviews;

using Lanmerio.Common;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Reviews.Model;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile;

using CSharpFunctionalExtensions;

using EBind;

using Google.Android.Material.Button;
using Google.Android.Material.Tabs;
using AndroidX.CardView.Widget;

using Me.Relex.CircleIndicatorLib;


using AMarginPageTransformer = AndroidX.ViewPager2.Widget.MarginPageTransformer;

namespace Lanmerio.Android.Catalog;

internal sealed partial class ProductDetailsFragment : BaseToolbarFragment<ProductDetailsViewModel>, TabLayout.IOnTabSelectedListener
{
    #region Modifications
    /// <summary>
    /// Sets up one picker cell: the name and value labels plus a horizontal inner list whose cells
    /// are bound by the supplied delegate with the picker's values.
    /// </summary>
    void BindPicker(
        CachingViewHolder vh,
        IModificationItemViewModel vm,
        CompositeDisposable disposable,
        int cellLayoutId,
        Action<CachingViewHolder, ModificationValueViewModel, int, CompositeDisposable> bindViewHolderDelegate)
    {
        var modificationNameTextView = vh.RequireCachedView<TextView>(Resource.Id.nameTextView);
        var modificationValueTextView = vh.RequireCachedView<TextView>(Resource.Id.valueTextView);
        var valuesList = vh.RequireCachedView<RecyclerView>(Resource.Id.modificationValuesList);
        // Captured before any binding runs, so the value label can return to its layout color once
        // the hint is no longer shown.
        var originalValueColor = modificationValueTextView.TextColors;

        var adapter = new ObservableRecyclerAdapter<ModificationValueViewModel, CachingViewHolder>
        {
            CellLayoutId = cellLayoutId,
            BindViewHolderDelegate = bindViewHolderDelegate,
            DataSource = (IReadOnlyList<ModificationValueViewModel>)vm.Values,
        };

        valuesList.SetAdapter(adapter);

        valuesList.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false));

        // The hint is shown in black only while the warning is hidden and nothing is selected; for
        // example, with the warning visible and no value selected, ModificationValue is shown in
        // the original color instead.
        new EBinding()
            .Add(() => modificationNameTextView.Text == vm.ModificationTitle)
            .Add(() => modificationValueTextView.Text == (!ViewModel.IsWarningVisible && !vm.IsValueSelected ? vm.ModificationHint : vm.ModificationValue))
            .Add(() => modificationValueTextView.SetTextColor(!ViewModel.IsWarningVisible && !vm.IsValueSelected ? ContextCompat.GetColorStateList(Context!, Resource.Color.black) : originalValueColor))
            .AddTo(disposable);
    }

    void OnBindEnumModification(IModificationItemViewModel parentPickerVm, CachingViewHolder vh, ModificationValueViewModel vm, CompositeDisposable disposables)
    {
        var itemView = vh.ItemView;
        var valueTextView = vh.RequireCachedView<TextView>(Resource.Id.modifivationValueTextView);
        var card = vh.RequireCachedView<View>(Resource.Id.modificationValueHolder);

        valueTextView.Text = vm.Text;

        // Cells start in the activated (idle) look until the Selected stream reports a value.
        card.Activated = true;

        vm
            .OnPropertyChanges(c => c.Selected)
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(
                selected =>
                {
                    // Selected and Activated are kept opposite and Hovered cleared, so the
                    // state-based background shows exactly one look; Invalidate forces the redraw.
                    card.Selected = selected;
                    card.Activated = !selected;
                    card.Hovered = false;

                    card.Invalidate();
                })
            .AddTo(disposables);

        vm
            .OnSelect
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(
                selected =>
                {
                    // The parent picker is updated before the view model writes the selection, so
                    // the picker already holds the new value when it is stored.
                    parentPickerVm.OnSelectValue(selected);
                    ViewModel.WriteSelected(parentPickerVm, selected);
                })
            .AddTo(disposables);

        // Tapping anywhere on the cell runs the value's Tap command.
        new EBinding()
            .Add(itemView, nameof(View.Click), vm.Tap)
            .AddTo(disposables);
    }

    void OnBindImageModification(IModificationItemViewModel parentPickerVm, CachingViewHolder vh, ModificationValueViewModel vm, CompositeDisposable disposable)
    {
        var imageView = vh.RequireCachedView<ImageView>(Resource.Id.imageView);
        var card = vh.RequireCachedView<View>(Resource.Id.cardView);

        // The preview loads only when a URL is present; otherwise the image view is left as it is.
        if (!string.IsNullOrEmpty(vm.Preview))
        {
            imageView.FromUrl(vm.Preview!, false);
        }

        card.Activated = true;

        vm
            .OnPropertyChanges(c => c.Selected)
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(
                selected =>
                {
                    card.Selected = selected;
                    card.Activated = !selected;
                    card.Hovered = false;

                    card.Invalidate();
                })
            .AddTo(disposable);

        vm
            .OnSelect
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(
                selected =>
                {
                    parentPickerVm.OnSelectValue(selected);
                    ViewModel.WriteSelected(parentPickerVm, selected);
                })
            .AddTo(disposable);

        // Unlike enum values, the click is bound on the image itself rather than the whole item
        // view.
        new EBinding()
            .Add(imageView, nameof(View.Click), vm.Tap)
            .AddTo(disposable);
    }
    #endregion

    #region Banners
    (EndlessRecyclerAdapter<string>, ViewPager2AutoScroller) SetupBannerPager(ViewPager2 pager, TouchListenerViewGroup pagerTouchIntercepter, CircleIndicator bannersIndicator)
    {
        // set minimal height from the banner image aspect ratio
        // and banner measured width excludes viewpager paddings
        var targetHeight = (float)(Resources!.DisplayMetrics!.WidthPixels - pager.PaddingStart - pager.PaddingEnd) / 2.1612904f;
        // The height goes on the touch-intercepting wrapper around the pager; for a 1080 px wide
        // screen with no padding, 1080 / 2.1612904 ≈ 499.7, which truncates to 499.
        pagerTouchIntercepter.LayoutParameters!.Height = (int)targetHeight;
        pagerTouchIntercepter.RequestLayout();

        // MinItemsForEndless is set to 3; the adapter decides from this how many items are needed
        // for wrap-around paging.
        var adapter = new EndlessRecyclerAdapter<string>
        {
            MinItemsForEndless = 3,
            CellLayoutId = Resource.Layout.productDetailsBannerItemView,
            BindViewHolderDelegate = OnBindBanner,
        };

        // Two pages on each side stay laid out, so neighbours are ready while the margin
        // transformer spaces them 10 dp apart.
        pager.OffscreenPageLimit = 2;
        pager.SetPageTransformer(new AMarginPageTransformer(10f.DpToPx()));
        pager.Adapter = adapter;

        // Advances every 2 seconds with a 3-second InterruptedDelay; InitialPosition is a lambda,
        // so it reads the adapter's first item position at the time it is called, after data
        // changes.
        var autoScroller = new ViewPager2AutoScroller(pager)
        {
            Interval = TimeSpan.FromSeconds(2),
            InterruptedDelay = TimeSpan.FromSeconds(3),
            InitialPosition = () => adapter.FirstItemAdapterPosition,
        };
        // Registering as a touch listener on the wrapper lets the auto-scroller see user touches
        // on the pager.
        pagerTouchIntercepter.AddTouchListener(autoScroller);
        pager.RegisterOnPageChangeCallback(
            new ViewPager2OnPageChangeCallback(
                pageSelected: position =>
                {
                    // Pager positions cover the adapter's endless range; RealPosition maps them
                    // back to the data index so the indicator highlights the matching dot.
                    var realPosition = adapter.RealPosition(position);

                    bannersIndicator.AnimatePageSelected(realPosition);
                }));

        return (adapter, autoScroller);
    }

    /// <summary>
    /// Clicking a banner opens the zoomable viewer over all product image URLs, starting at this
    /// cell's position; the banner is half transparent while the product is out of stock.
    /// </summary>
    void OnBindBanner(CachingViewHolder holder, string url, int position, CompositeDisposable disposable)
    {
        var image = holder.FindCachedView<ImageView>(Resource.Id.productDetailsBannerItemImage);

        new EBinding()
            .Add(image, nameof(image.Click), () =>
            {
                var viewer = _fragmentFactory.Instantiate<ZoomableImageSliderFragment>();

                viewer.ImageItemViewModels.AddRange(ViewModel.ImageUrls.Select(x => new ImageItemViewModel(x)));
                viewer.CurrentIndex = position;
                viewer.Show(ChildFragmentManager, null);
            })
            .Add(() => image.Alpha == (ViewModel.ProductInStock ? 1.0f : 0.5f))
            .AddTo(disposable);

        image.FromUrl(url, false);
    }

    /// <summary>
    /// Replaces the banner list and jumps without animation to the adapter's first item position.
    /// Indicator dots are created, with index 0 selected, only when there are at least two banners;
    /// with zero or one banner the indicator is not touched.
    /// </summary>
    static void SyncBanners(IReadOnlyList<string> newBanners, ViewPager2 pager, EndlessRecyclerAdapter<string> adapter, CircleIndicator indicator)
    {
        adapter.DataSource = newBanners;
        pager.SetCurrentItem(adapter.FirstItemAdapterPosition, false);

        if (adapter.DataSource.Count > 1)
        {
            indicator.CreateIndicators(adapter.DataSource.Count, 0);
        }
    }
    #endregion

    #region Categories
    /// <summary>
    /// Plain one-time text binding; no subscriptions are created.
    /// </summary>
    void OnBindCharacteristic(CachingViewHolder holder, CharacteristicItemViewModel model, int position, CompositeDisposable disposable)
    {
        var titleView = holder.FindCachedView<TextView>(Resource.Id.characteristicNameView);
        var valueView = holder.FindCachedView<TextView>(Resource.Id.characteristicValueView);

        titleView.Text = model.Title;
        valueView.Text = model.Value;
    }
    #endregion
    #region Shops
    /// <summary>
    /// Shop name is shown after a fixed prefix, with the quantity text taken from the view model.
    /// </summary>
    void OnBindAvailableShops(CachingViewHolder holder, AvailableShop availableShop, int position, CompositeDisposable disposable)
    {
        var textView = holder.FindCachedView<TextView>(Resource.Id.availableShopTextItemView);
        textView.SetText($"ТОРГМАРТ {availableShop.Name}", TextView.BufferType.Normal);

        var qtyView = holder.FindCachedView<TextView>(Resource.Id.availableShopQtyItemView);
        qtyView.SetText(ViewModel.FromShopToQty(availableShop), TextView.BufferType.Normal);

        // The current store matches when either address string contains the other, so a short
        // street address still matches a longer address that includes it; matching rows are set to
        // bold.
        if (availableShop.AddressString.Contains(ViewModel.CurrentStoreAddress) || ViewModel.CurrentStoreAddress.Contains(availableShop.AddressString))
        {
            textView.SetTypeface(null, TypefaceStyle.Bold);
            qtyView.SetTypeface(null, TypefaceStyle.Bold);
        }

        var addView = holder.FindCachedView<TextView>(Resource.Id.shopAddressText);
        addView.SetText(availableShop.AddressString, TextView.BufferType.Normal);
    }
    #endregion

    void NavigateToProductsByBrand(ProductsViewModel.Parameter parameter)
    {
        NavigateTo<ProductsFragment, ProductsViewModel.Parameter>(parameter);
    }

    void NavigateToCategory(BrokerToken parameter)
    {
        NavigateTo<CatalogProductsFragment, BrokerToken>(parameter);
    }

    /// <summary>
    /// Hides this fragment and adds the static list in one back-stack transaction, so Back removes
    /// the list and shows this screen again.
    /// </summary>
    void GoToStaticList(StaticProductListViewModel.Parameter arg)
    {
        var tr = ParentFragmentManager.BeginTransaction();
        tr.Hide(this)
            .Add<StaticProductListFragment>(this, arg.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    void OpenProductDetails(ProductDetailsViewModel.Parameter parameter)
    {
        // Replacement mode finds the fragment listed before this one; if this is first or not
        // found, IndexOf gives 0 or -1 and Math.Max clamps the index to 0. With fragments [A,
        // this], A becomes the root: the current entry is popped, then A is hidden and new details
        // are added on it.
        if (parameter.ReplaceLastInBackStack)
        {
            var fm = ParentFragmentManager;
            var rootFragments = fm.Fragments.ToArray();
            var rootIndex = Math.Max(rootFragments.IndexOf(this) - 1, 0);
            var rootFragment = rootFragments[rootIndex];
            fm.PopBackStack();

            var tr = fm.BeginTransaction();
            tr.AddToBackStack(null)
                .Hide(rootFragment)
                .Add<ProductDetailsFragment>(rootFragment, parameter.ToNavBundle())
                .Commit();
        }
        else
        {
            NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>(parameter);
        }
    }
    #region Favorites
    void BindFavoriteButton(FavoritesButtonViewModel viewModel)
    {
        // Binds once per fragment instance through _favoritesBound; a null view model is ignored
        // and may be bound on a later call. The binding is disposed when the view lifecycle ends.
        if (viewModel is null || _favoritesBound) return;
        _favoritesBound = true;
        new EBinding()
            .Add(() => SetFavoriteState(viewModel.ProductInFavorites))
            .Add(_favoriteButton, nameof(ImageView.Click), ViewModel.FavoritesButtonViewModel.OnHeartClicked)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
    #endregion

    void ConfigureReviewViews(Rate rate, IReadOnlyCollection<Review> reviews)
    {
        // A null rate counts as zero reviews and a zero rating; the "0.#" format turns 4.0 into
        // "4" and 4.36 into "4.4".
        var reviewsCount = rate?.ReviewsCount ?? 0;
        var rating = rate?.Rating ?? 0;

        _smallRateRatingTextView.Text = $"{rating:0.#}";
        _smallRateRatingTextView.Visibility = (reviewsCount > 0).ToVisibility();
        _smallRateReviewCountTextView.Text = ViewModel.ReviewCountText;
        _smallRateStarView.SetImageResource(rating > 0 ? Resource.Drawable.ic_favorite_black_18dp : Resource.Drawable.ic_favorite2);
        _smallRateReviewCountTextView.SetTextColor(ContextCompat.GetColorStateList(Context!, Resource.Color.accent)!);

        // The reviews list needs both loaded reviews and a positive count, and the spacer is shown
        // in exactly the opposite case; reviews must not be null, since Any() throws on null.
        _reviewsList.Visibility = (reviews.Any() && reviewsCount > 0).ToVisibility();
        _recommendationsExtraSpacer.Visibility = (!reviews.Any() || reviewsCount <= 0).ToVisibility();
        SetupReviewsList(reviews.ToList());

        // The rating block appears when reviews exist or reviewing is allowed, while the
        // all-reviews button needs both a positive count and loaded reviews.
        _productRateView.Visibility = (reviewsCount > 0 || ViewModel.ReviewingIsAllowed).ToVisibility();
        _productRateView.ReviewCountText.Text = ViewModel.ReviewCountText;
        _productRateView.RatingView.SetupReadOnly(rating, 16f, 2f, 5);
        _productRateView.RatingText.Text = $"{rating:0.#}";
        _productRateView.ShowAllReviewsButton.Visibility = (reviewsCount > 0 && reviews.Any()).ToVisibility();
        _productRateView.HasReviews = reviewsCount > 0;
        _productRateView.AddReviewButton.Visibility = ViewModel.ReviewingIsAllowed.ToVisibility();
    }

    /// <summary>
    /// Only the background drawable changes between the active and inactive heart states.
    /// </summary>
    void SetFavoriteState(bool isInfavorites)
    {
        _favoriteButton.SetBackgroundResource(isInfavorites
            ? Resource.Drawable.shape_favorite_background_active
            : Resource.Drawable.shape_favorite_background);
    }
}
