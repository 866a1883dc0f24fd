/*
 * Shows a fixed product list as a two-column grid, with the data and every user action owned by
 * StaticProductListViewModel, which is built from the navigation parameter. A tap on a card goes
 * to the view model, which answers through NavigateToProductCommand. That answer opens
 * ProductDetailsFragment over this one. The quantity dialog and reviews screen are opened the same
 * way, from view model commands subscribed in OnCreate. The grid's side padding is computed from
 * the screen width so the two columns sit centred.
 */
using System;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Reviews;
using Microsoft.AppCenter.Analytics;
using static Android.Widget.TextView;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using View = Android.Views.View;

namespace Lanmerio.Android.Catalog;

internal class StaticProductListFragment: BaseToolbarFragment<StaticProductListViewModel>
{
    public StaticProductListFragment(Func<StaticProductListViewModel.Parameter, StaticProductListViewModel> newViewModel)
        : base(thisFragment => newViewModel(thisFragment.RequireNavParam<StaticProductListViewModel.Parameter>()))
    {
        
    }
        
    protected override int LayoutId => Resource.Layout.fragment_product_list;

    protected override bool HasNavigationButton() => true;

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        
        // Navigation is marshalled to the main thread because fragment transactions must run
        // there; the subscription ends on OnDestroy.
        ViewModel.NavigateToProductCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnNavigateNext)
                .AutoDispose(this, Lifecycle.Event.OnDestroy);
        
        ViewModel.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, this);
        
        ViewModel.OpenReviewsCommand.SafeSubscribe(p => NavigateTo<ProductReviewsFragment,ProductReviewsViewModel.Parameter>(p), this);
    }
    
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        int GetSideMargin()
        {
            // Works in dp: a 412 dp wide screen gives (412 - 324 - 20) / 2 = 34 on each side,
            // while a 320 dp screen gives -12, which is clamped to 0.
            var margin = (Converter.PxToDp(Activity.GetScreenWidthInPixels()) - 324 - 20) / 2;
            return margin < 0 ? 0 : margin;
        }

        base.OnViewCreated(view, savedInstanceState);

        this.ToolbarTitle = ViewModel.Title;

        var rvProducts = view.FindViewById<RecyclerView>(Resource.Id.rv_products);
        var productListAdapter = new ObservableRecyclerAdapter<ProductItemViewModel, ProductItemViewHolder>
        {
            CellLayoutId = Resource.Layout.item_product_grid,
            BindViewHolderDelegate = OnBindCategory,
            ClickCallback = OnItemClick,
            DataSource = ViewModel.Products
        };
        
        // View holders are disposed when the view is destroyed, releasing whatever they bound.
        productListAdapter.DisposeViewHolders().AutoDisposeOnDestroy(ViewLifecycleOwner);
        
        // Declares that the list's own size does not depend on its contents, so adapter updates
        // need not re-measure the RecyclerView itself.
        rvProducts.HasFixedSize = true;
        
        var sideMargins = GetSideMargin();
        
        // Side padding is symmetric and the 20 dp bottom padding keeps the last row off the screen
        // edge.
        rvProducts.SetPaddingDp(sideMargins, 0, sideMargins, 20);
        
        rvProducts.SetAdapter(productListAdapter);
        rvProducts.SetLayoutManager(new GridLayoutManager(Activity, 2));
        // Adds 10 between grid cells on top of the padding above.
        rvProducts.AddItemDecoration(new GridSpacesItemDecoration(10, 0, null, false));
    }

    private void OnItemClick(ProductItemViewHolder vh, ProductItemViewModel vm, int pos)
    {
        ViewModel.NavigateToDetails(vm);
    }
    
    void OnBindCategory(ProductItemViewHolder vh, ProductItemViewModel vm, int position, CompositeDisposable disposable)
    {
        // The holder is given the fragment manager before BindData, which receives the parent view
        // model and the quantity-dialog command along with the item.
        vh.AddFragmentManager(ParentFragmentManager);
        vh.BindData(
            ViewModel,
            vm,
            disposable,
            ViewModel.ShowQtyDialogCommand
            );
    }

    void OnNavigateNext(ProductDetailsViewModel.Parameter parameter)
    {
        // The list is hidden rather than replaced so its view and scroll position survive; the
        // back stack entry lets Back remove the details screen and show the list again.
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<ProductDetailsFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }
    
    private void ShowQtyInputDialog(ProductItemViewModel vm)
    {
        // Reuses the same static dialog the product cards call, inflated with this fragment's
        // inflater and context.
        ProductItemViewHolder.ShowQtyInputDialog(vm, LayoutInflater, Context);
    }
}
