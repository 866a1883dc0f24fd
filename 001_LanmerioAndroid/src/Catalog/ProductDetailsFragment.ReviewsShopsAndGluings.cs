/*
 * Fills the secondary sections of the product details screen: a reviews carousel, a list of shops
 * that have the product, the wait-list subscribe button, the info tabs, gluing rows and
 * modification pickers. Each list gets an ObservableRecyclerAdapter whose source comes from the
 * view model, and its bind delegate sets up a cell and sends taps back to ViewModel methods.
 * Per-cell bindings go into the CompositeDisposable that the adapter hands in. Fragment-level
 * handlers and bindings are tied to ViewLifecycleOwner through AutoDisposeOnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls.ZoomableImageSlider;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Reviews;
using Lanmerio.Common.Ecom.Products.Gluings;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Reviews.Model;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.WaitList;
using EBind;
using Google.Android.Material.Button;
using AndroidX.Fragment.App;
using Google.Android.Material.Tabs;
using Lanmerio.Common.Ecom.Products.Modifications;
using DryIoc;
using System.Linq.Expressions;



namespace Lanmerio.Android.Catalog;

internal sealed partial class ProductDetailsFragment : BaseToolbarFragment<ProductDetailsViewModel>, TabLayout.IOnTabSelectedListener
{
    /// <summary>
    /// Hides this fragment instead of replacing it, then adds the reviews fragment with the
    /// parameter as its arguments. The back-stack entry lets Back undo the whole transaction, which
    /// shows this fragment again.
    /// </summary>
    private void NavigateToReviews(ProductReviewsViewModel.Parameter parameter)
    {
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<ProductReviewsFragment>(this, args: parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// Shows at most the first 30 reviews, but the width rule below checks the full review count.
    /// </summary>
    private void SetupReviewsList(IReadOnlyList<Review> reviews)
    {
        var adapter = new ObservableRecyclerAdapter<Review, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.cell_ProductReview,
            DataSource = reviews.Take(30).ToList(),
            BindViewHolderDelegate = OnBindReviewInList,
            ClickCallback = OnReviewClicked
        };
        var layoutManager = new CustomSizeLinearLayoutManager(Context!);
        var dpFactor = Resources!.DisplayMetrics!.Density;

        // Runs when cells are sized, so it reads the list's width at that moment. With more than
        // one review, each card is the list width minus 55dp; a single review gets the width minus
        // 32dp. At density 3 on a 1080px list that gives 915px or 984px, and the height is always
        // 636px.
        layoutManager.CellSizeFunc = () =>
        {
            int totalWidth = _reviewsList.Width; // Width of RecyclerView

            return new RecyclerView.LayoutParams(
                reviews.Count > 1 ? (int) (totalWidth - 55 * dpFactor) : (int) (totalWidth - 32 * dpFactor),
                (int) (212 * dpFactor) // Fixed height
            );
        };

        _reviewsList.SetLayoutManager(layoutManager);
        _reviewsList.SetAdapter(adapter);
    }

    /// <summary>
    /// A tap on a card and a tap on "show more" both end in ViewModel.NavigateToReviews with the
    /// same review.
    /// </summary>
    private void OnReviewClicked(CachingViewHolder vh, Review vm, int pos)
    {
        ViewModel.NavigateToReviews(vm);
    }

    private void OnBindReviewInList(CachingViewHolder holder, Review entry, int position, CompositeDisposable disposable)
    {
        var reviewView = holder.FindCachedView<ReviewView>(Resource.Id.reviewView);
        // Clears earlier subscriptions before Setup, because a recycled holder still carries the
        // view's previous state.
        reviewView.ClearSubscriptions();
        reviewView.Setup(entry, ReviewView.Mode.CompactPreviewCarousel, disposable);
        // These handlers are detached only when the view lifecycle is destroyed, not when the cell
        // is rebound.
        reviewView.ShowMoreTappedEvent += new DisposableDelegate<Action<Review>>(
                OnShowMoreTapped,
                h => reviewView.ShowMoreTappedEvent -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
        reviewView.ThumbnailTappedEvent += new DisposableDelegate<Action<string[], int>>(
                OnThumbnailTapped,
                h => reviewView.ThumbnailTappedEvent -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Opens the zoomable slider over every thumbnail URL of the review, starting at the tapped
    /// one. It is shown through the child fragment manager, so it belongs to this fragment.
    /// </summary>
    private void OnThumbnailTapped(string[] urls, int index)
    {
        var slider = _fragmentFactory.Instantiate<ZoomableImageSliderFragment>();
        slider.ImageItemViewModels.AddRange(urls.Select(x => new ImageItemViewModel(x)));
        slider.CurrentIndex = index;
        slider.Show(ChildFragmentManager, null);
    }

    private void OnShowMoreTapped(Review review)
    {
        ViewModel.NavigateToReviews(review);
    }

    /// <summary>
    /// The argument only decides whether the adapter is created. The adapter's data comes from
    /// ViewModel.AvailableShops.
    /// </summary>
    private void ReceiveAvailableShopsList(List<AvailableShop> items)
    {

        if (items != null)
        {
            
            var adapter = new ObservableRecyclerAdapter<AvailableShop, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_Shipping,
                DataSource = ViewModel.AvailableShops,
                BindViewHolderDelegate = OnBindAvailableShops,
              
            };

        
            _availableShopsList.SetAdapter(adapter);
        }
    }
    
    /// <summary>
    /// Only when pickup is possible: sets the label text, then recolors it to green500 from offset
    /// 26 through the text's length. Otherwise the label is left as it was.
    /// </summary>
    private void ChangeAvailableShopsColor(string availableShopsForPickup)
    {
        
        if (ViewModel.IsAvailableShopsForPickup)
        {
            availableInShopLabel.Text = availableShopsForPickup;
          
            availableInShopLabel.ChangeColorOfPartTextView(availableShopsForPickup,26,availableShopsForPickup.Length, Resource.Color.green500);
        }
        
    }

    
    private void AvailableShopsButtonClicked()
    {
        // Visibility is set from the old flag before the flag flips. From false, the list becomes
        // visible, the flag becomes true and the chevron turns to 180 degrees; the next click
        // hides the list and turns the chevron back to 0.
        _availableShopsList.SetVisibility (!_availableshopsclicked);
        _availableshopsclicked = !_availableshopsclicked;
        _chevronImageDown!.Animate()?.Rotation(180*Convert.ToInt32(_availableshopsclicked));
    }
    
    
    /// <summary>
    /// Once the product is on the wait list, the note about it shows under the subscribe button.
    /// </summary>
    private void SubscribeButtonClickedEvent(SubscribeProductButtonViewModel viewModel) =>
        WaitListButtonPopup.Show(_subscribeProductButton!, showAsDropDown: true);

    /// <summary>
    /// Binds at most once. The flag is set here and never cleared in this code, and null view
    /// models are ignored.
    /// </summary>
    private void OnSubscribeProductButtonClicked(SubscribeProductButtonViewModel viewModel)
    {
        if (viewModel == null || _waitListBound)
        {
            return;
        }

        _waitListBound = true;
        // Lets the view model ask the fragment to show the wait-list note popup under the button.
        viewModel.ShowPopup = () => SubscribeButtonClickedEvent(viewModel);

        var binding = new EBinding();
        binding.Add(() => SetWaitListButtonState(viewModel.ProductInWaitList));
        // The "notify when goods arrive" label shows only while the product is out of stock and
        // not yet on the wait list.
        binding.Add(() => _notifyWhenGoodsArriveLabel.SetVisibility(!ViewModel.ProductInStock && !viewModel.ProductInWaitList));
        binding.Add(_subscribeProductButton, nameof(_subscribeProductButton.Click), viewModel.OnButtonClicked);
        // All three bindings are disposed together when the view lifecycle is destroyed.
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
    
    private void SetWaitListButtonState(bool productInWaitList) =>
    _subscribeProductButton.Text = productInWaitList ? SubscribeProductButtonViewModel.UnsubscribeText : SubscribeProductButtonViewModel.ToWaitListText;
    
    /// <summary>
    /// In stock: stock label green500, price yellow500. Out of stock: stock label yellow500, price
    /// yellow400.
    /// </summary>
    private void UpdateStockAndPriceColors(bool productInStock, TextView priceLabel, TextView stockLabel)
    {
        stockLabel.SetTextColor(ContextCompat.GetColorStateList(Context, productInStock ? Resource.Color.green500 : Resource.Color.yellow500));
        priceLabel.SetTextColor(ContextCompat.GetColorStateList(Context, productInStock ? Resource.Color.yellow500 : Resource.Color.yellow400));
    }
    private void ConfigureInfoTabsLayout(TabLayout tabLayout)
    {
        // Goes into the TabLayout's first child and changes its first two children directly, so
        // the code expects at least two tabs there.
        for (int i = 0; i < 2 /* Two tabs we have */; i++)
        {
            var tab = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(i);
            var layoutParams = (LinearLayout.LayoutParams)tab.LayoutParameters;
            
            // Weight 0 with WrapContent makes each tab as wide as its content instead of sharing
            // the width equally.
            layoutParams.Weight = 0;
            layoutParams.Width = ViewGroup.LayoutParams.WrapContent;
            layoutParams.Gravity = GravityFlags.Start; // Ensure alignment
            
            if (i == 0)
            {
                // Only the first tab gets an end margin, which sets the gap before the second tab.
                layoutParams.MarginEnd = Converter.DpToPx(FirstInfoTabEndMargin);
            }
        }
    }
    
    /// <summary>
    /// Rows are stacked vertically, and each row gets its own horizontal list of values in
    /// BindGluingRow.
    /// </summary>
    private void ConfigureGluings(View view)
    {
        var rv = view.FindViewById<RecyclerView>(Resource.Id.rv_ProductDetails);
        var adapter =
            new ObservableRecyclerAdapter<ProductGluingRowViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_ParameterRow,
                BindViewHolderDelegate = OnBindGluingRow,
                DataSource = ViewModel.GluingRows
            };
        rv.SetAdapter(adapter);
        rv.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
    }

    private void OnBindGluingRow(
        CachingViewHolder vh,
        ProductGluingRowViewModel vm,
        int position,
        CompositeDisposable disposable)
    {
        BindGluingRow(
            vh,
            vm,
            disposable,
            Resource.Layout.cell_GluingValue,
            (itemVh, itemVm, _, itemDisposables) => OnBindGluingValueCell(itemVh, itemVm, itemDisposables));
    }

    /// <summary>
    /// The cell layout and bind delegate come from the caller, so the same row setup can take
    /// different value cells.
    /// </summary>
    private void BindGluingRow(
        CachingViewHolder vh,
        ProductGluingRowViewModel vm,
        CompositeDisposable disposable,
        int cellLayoutId,
        Action<CachingViewHolder, GluingValueViewModel, int, CompositeDisposable> bindViewHolderDelegate)
    {
        var textView = vh.RequireCachedView<TextView>(Resource.Id.tv_RowTitle);
        var selectedValue = vh.RequireCachedView<TextView>(Resource.Id.tv_SelectableValue);
        var valuesView = vh.RequireCachedView<RecyclerView>(Resource.Id.rv_Values);
        var normalColor = selectedValue.TextColors;

        var adapter = new ObservableRecyclerAdapter<GluingValueViewModel, CachingViewHolder>
        {
            CellLayoutId = cellLayoutId,
            BindViewHolderDelegate = bindViewHolderDelegate,
            DataSource = vm.Values
        };
        
        valuesView.SetAdapter(adapter);
        valuesView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false));

        textView.Text = vm.Title;
        // Clears the selected-value text, because a recycled row may still show the previous row's
        // text.
        selectedValue.Text = string.Empty;
        selectedValue.SetTextColor(normalColor);
        
        
        // First throws if no value in the row is Selected, so every row needs exactly one selected
        // value to bind. The list then scrolls to that value's index.
        var activeValue = vm.Values.First(v => v.State == GluingValueState.Selected);
        var activeValueIndex = vm.Values.IndexOf(activeValue);
        valuesView.ScrollToPosition(activeValueIndex);
    }


    

    private void OnBindGluingValueCell(CachingViewHolder vh, GluingValueViewModel vm, CompositeDisposable disposables)
    {
        var containerView = vh.ItemView;
        var textView = vh.RequireCachedView<TextView>(Resource.Id.tv_GluingValue);
        var selectedView = vh.RequireCachedView<View>(Resource.Id.view_Selected);

        textView.Text = vm.Value;
        // Each state sets its own view flag: Active sets Activated, Selected sets Selected,
        // Disabled sets Hovered. Any other state leaves all three false.
        selectedView.Activated = vm.State == GluingValueState.Active;
        selectedView.Selected = vm.State == GluingValueState.Selected;
        selectedView.Hovered = vm.State == GluingValueState.Disabled;
        
        // Disabled values get grey100 text and all others black. A disabled cell still gets the
        // click binding below.
        var color = vm.State == GluingValueState.Disabled ? Resource.Color.grey100 : Resource.Color.black;
        textView.SetTextColor(new Color(ContextCompat.GetColor(Context, color)));
        
        var binding = new EBinding();
        binding.Add(containerView, nameof(View.Click), () => ViewModel.GluingValueSelected(vm));
        // The click binding lives in the cell's disposable set from the adapter, not the fragment
        // lifecycle.
        binding.AddTo(disposables);
    }
    

    private void ConfigureModifications(View view)
    {
        // Searches the whole fragment view for rv_Values, the same id that gluing rows use for
        // their value lists.
        var rv = view.FindViewById<RecyclerView>(Resource.Id.rv_Values);
        var adapter = new ObservableRecyclerAdapter<ProductModificationItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.cell_ParameterRow,
            BindViewHolderDelegate = OnBindPicker,
            DataSource = ViewModel.Modifications
        };
        rv.SetAdapter(adapter);
        rv.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
    }

    private void OnBindPicker(
        CachingViewHolder vh,
        IModificationItemViewModel vm,
        int position,
        CompositeDisposable disposable)
    {
        // Image pickers use cell_Modification. Options and Color share the gluing value cell and
        // the enum binder, and any other view type throws. The outer vm is passed into each item
        // binder along with the item.
        switch (vm.Modification.ViewType)
        {
            case ProductModificationViewType.Image:
                BindPicker(
                    vh,
                    vm,
                    disposable,
                    Resource.Layout.cell_Modification,
                    (itemVh, itemVm, _, itemDisposables) => OnBindImageModification(vm, itemVh, itemVm, itemDisposables));
                break;
            case ProductModificationViewType.Options:
            case ProductModificationViewType.Color:
                BindPicker(
                    vh,
                    vm,
                    disposable,
                    Resource.Layout.cell_GluingValue,
                    (itemVh, itemVm, _, itemDisposables) => OnBindEnumModification(vm, itemVh, itemVm, itemDisposables));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
