/*
 * Displays the wait list as a two-column product grid split into titled sections, with a
 * horizontal category strip above it and a dialog for typing a product's cart quantity. Commands
 * from the view model are subscribed in OnCreate for the fragment's lifetime. Wiring in
 * OnViewCreated is tied to the view lifecycle and disposed with it. Products go from
 * ProductItemViewModels through an observable adapter wrapped by a sectioned adapter, whose
 * headers are rebuilt whenever the category title collection changes. A visibility switch driven
 * by the view model's State chooses between content, empty, error and connection panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Profile.Favorites;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.WaitList;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.TextField;
using AndroidX.AppCompat.App;
using VisibilitySwitch;
using EBind;

namespace Lanmerio.Android.Profile.WaitList;

class WaitListFragment : BaseFragment<WaitListViewModel>
{
    private const int ITEM_MARGIN = 10;

    private BottomNavigationView? _bottomNavigation;

    private RecyclerView _waitListRecyclerView = default!;
    private ObservableRecyclerAdapter<ProductItemViewModel, WaitListProductItemViewHolder> _productsAdapter = default!;
    private SectionedGridRecyclerViewAdapter _sectionedAdapter = default!;
    /// <summary>
    /// The last hidden value passed to the base class, used to drop repeated notifications that
    /// carry the same value.
    /// </summary>
    private bool _hidden;
    
    public WaitListFragment(Func<Fragment, WaitListViewModel> newViewModel) : base(newViewModel){}

    protected override int LayoutId => Resource.Layout.Fragment_Profile_WaitList;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        ViewModel.GoToCatalogCommand.SafeSubscribe(OpenCatalog, this);

        // Each change to the title collection rebuilds every section header from a fresh list
        // snapshot.
        ViewModel.CategoryTitleItemViewModel.SafeSubscribeToCollectionChanged(_ => UpdateTitles(ViewModel.CategoryTitleItemViewModel.ToList()), this);

        ViewModel.NavigateToProductDetailsCommand.SafeSubscribe(a =>
        {
            NavigateTo<ProductDetailsFragment, ProductDetailsViewModel.Parameter>(a);
        }, this);

        ViewModel.GoBackCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStack(), this);

        ViewModel.ShowQtyDialogCommand.SafeSubscribe(ShowQtyInputDialog, this);
    }

    public override void OnHiddenChanged(bool hidden)
    {
        // Forwards only real transitions, so two calls with the same value run the base logic
        // once.
        if (_hidden != hidden)
        {
            _hidden = hidden;
            base.OnHiddenChanged(hidden);
        }
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Kept so OpenCatalog can switch tabs; it is null if the fragment has no activity at this
        // point.
        _bottomNavigation = Activity?.RequireView<BottomNavigationView>(Resource.Id.tabbar_view);

        var titleView = view.RequireView<TextView>(Resource.Id.titleView);

        var contentView = view.RequireView<ViewGroup>(Resource.Id.contentView);
        var emptyView = view.RequireView<ViewGroup>(Resource.Id.emptyView);
        var waitEmptyLabelView = view.RequireView<View>(Resource.Id.waitEmptyLabelView);
        var emptyTitleView = emptyView.RequireView<TextView>(Resource.Id.emptyTitleView);
        var emptyMessageView = emptyView.RequireView<TextView>(Resource.Id.emptyMessageView);
        var emptyGoToCatalogButton = emptyView.RequireView<Button>(Resource.Id.emptyGoToCatalogButton);

        emptyTitleView.Text = ViewModel.EmptyTitle;
        emptyMessageView.Text = ViewModel.EmptyMessage;
        emptyGoToCatalogButton.Text = ViewModel.GoToCatalogButtonText;

        var errorView = view.RequireView<ViewGroup>(Resource.Id.errorView);
        var repeatButton = errorView.RequireView<Button>(Resource.Id.repeatButtonView);
        var errorTitleView = errorView.RequireView<TextView>(Resource.Id.errorTitleView);
        var errorMessageView = errorView.RequireView<TextView>(Resource.Id.errorMessageView);

        errorTitleView.Text = ViewModel.ErrorTitle;
        errorMessageView.Text = ViewModel.ErrorMessage;

        var errorContent = view.RequireView<ViewGroup>(Resource.Id.disconnectInfo);
        
        _waitListRecyclerView = contentView.RequireView<RecyclerView>(Resource.Id.waitListView);
        var toolbarRecyclerView = view.RequireView<RecyclerView>(Resource.Id.rvCategories);

        var backButton = view.RequireView<AndroidX.AppCompat.Widget.AppCompatImageButton>(Resource.Id.backButton);
        AndroidX.AppCompat.Widget.AppCompatImageButton filterButton =
            view.RequireView<AndroidX.AppCompat.Widget.AppCompatImageButton>(Resource.Id.filterButton);

        // The handler reads _productsAdapter only when the command fires, which is after the
        // adapter is assigned below, and the subscription ends with the view.
        ViewModel.RefreshProductsCommand.SafeSubscribe(_ => _productsAdapter.NotifyDataSetChanged(), ViewLifecycleOwner);
        
        // Gives equal left and right padding that centers the grid on wide screens; see
        // GetSideMargin.
        var sideMargin = GetSideMargin();

        _waitListRecyclerView.SetPaddingDp(sideMargin, 0, sideMargin, 16);
        _waitListRecyclerView.HasFixedSize = true;
        // Two columns; HasFixedSize tells the RecyclerView that content changes do not alter its
        // own size.
        _waitListRecyclerView.SetLayoutManager(new GridLayoutManager(Activity, 2));
        
        _productsAdapter = new ObservableRecyclerAdapter<ProductItemViewModel, WaitListProductItemViewHolder>
        {
            CellLayoutId = Resource.Layout.MyProducts_ListItem_Product,
            BindViewHolderDelegate = OnBindProduct,
            DataSource = ViewModel.ProductItemViewModels
        };

        // Wraps the products adapter so that header rows, inflated from the ListSection layout,
        // sit among the product cells; this wrapper is the adapter actually set on the grid.
        _sectionedAdapter = new SectionedGridRecyclerViewAdapter(Activity, Resource.Layout.ListSection, Resource.Id.errorTitleView, _waitListRecyclerView, _productsAdapter);

        // A single section starting at position 0 is shown until UpdateTitles replaces the whole
        // set.
        _sectionedAdapter.SetSections(new[] { new GridSection
        {
            FirstPosition = 0,
            Title = "Заголовок"
        } });

        _waitListRecyclerView.AddItemDecoration(new SectionedGridDecoration
        {
            Offset = ITEM_MARGIN
        });
        
        _waitListRecyclerView.SetAdapter(_sectionedAdapter); 
        
        var toolbarAdapter = new ObservableRecyclerAdapter<WaitListCategoryItemViewModel, CachingViewHolder>()
        {
            CellLayoutId = Resource.Layout.WaitList_Item,
            BindViewHolderDelegate = OnBindCategory,
            DataSource = ViewModel.CategoriesItemViewModels
        };

        toolbarRecyclerView.SetAdapter(toolbarAdapter);

        titleView.Text = ViewModel.Title;

        // Content is the starting state; Content shows three views together, while each other
        // state shows one panel.
        var visibilitySwitch = new VisibilitySwitch<WaitListViewModel.VisualState>(WaitListViewModel.VisualState.Content)
        {
            {WaitListViewModel.VisualState.Content, contentView, toolbarRecyclerView, waitEmptyLabelView},
            {WaitListViewModel.VisualState.Empty, emptyView},
            {WaitListViewModel.VisualState.Error, errorView},
            {WaitListViewModel.VisualState.Connection, errorContent},
        };
        
        // All these bindings are disposed when the view is destroyed; the repeat button on the
        // error panel runs the same action as the empty-state catalog button.
        new EBinding()
            .Add(() => visibilitySwitch.SwitchState(ViewModel.State))
        
            .Add(() => filterButton.Visibility == Converter.BoolToVisible(ViewModel.FilterIsActive))
            .Add(() => toolbarAdapter.DataSource == ViewModel.CategoriesItemViewModels)
            
            .Add(emptyGoToCatalogButton, nameof(emptyGoToCatalogButton.Click), ViewModel.OnGoToCatalogClick)
            .Add(repeatButton, nameof(repeatButton.Click), ViewModel.OnGoToCatalogClick)
            .Add(backButton, nameof(backButton.Click), ViewModel.OnBackClicked)
            .Add(filterButton, nameof(filterButton.Click), ViewModel.OpenFilter)
            
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    void UpdateTitles(List<global::Lanmerio.Common.Profile.CategoryTitleItemViewModel> categoryTitleItemViewModels)
    {
        // Each title's TitlePosition becomes its section's FirstPosition, and the previous
        // sections are replaced in full.
        _sectionedAdapter.SetSections(categoryTitleItemViewModels.Select(categoryTitle => new GridSection { FirstPosition = categoryTitle.TitlePosition, Title = categoryTitle.Title }).ToArray());
    }
    
    private void OnBindProduct(WaitListProductItemViewHolder vh, ProductItemViewModel vm, int position, CompositeDisposable disposable)
    {
        // Items without a product are left unbound, with no data and no click handler.
        if(vm.Product == null)
            return;
        
        vh.BindData(ViewModel, vm, disposable, ViewModel.ShowQtyDialogCommand);

        // The handler is added to this bind's disposable, and disposing that disposable detaches
        // it from the item view.
        vh.ItemView.Click += new DisposableDelegate<EventHandler>(
            (s, e) => ViewModel.NavigateToProductDetails(vm),
            h => vh.ItemView.Click -= h).AddTo(disposable);
    }
    
    private void OnBindCategory(CachingViewHolder vh, WaitListCategoryItemViewModel vm, int position, CompositeDisposable disposable)
    {
        var title = vh.FindCachedView<TextView>(Resource.Id.errorTitleView);
        var underline = vh.FindCachedView(Resource.Id.underline);

        // For example, Title "Shoes" with Counter 3 gives "Shoes (3)"; a null Counter gives just
        // "Shoes".
        title.Text = vm.Title + (vm.Counter == null ? "" : $" ({vm.Counter})");

        // Text color and underline follow Selected, purple and visible when selected; the bindings
        // live as long as the bind's disposable.
        new EBinding()
            .Add(() => title.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(RequireContext(), vm.Selected ? Resource.Color.purple : Resource.Color.baseText))))
            .Add(() => (int)underline.Visibility == (int)Converter.BoolToInvisibleVisibility(vm.Selected))
            .Add(vh.ItemView, nameof(global::Android.Views.View.Click), () => ViewModel.OnCategorySelected(vm, true))
            .AddTo(disposable);
    }

    private void OpenCatalog(Unit _)
    {
        // Selecting the catalog item in the activity's bottom navigation switches to that tab.
        _bottomNavigation!.SelectedItemId = Resource.Id.catalog_tabbar_item;
    }

    private int GetSideMargin()
    {
        // The width is converted to dp so that the constants below are in dp.
        var screenWidth = Converter.PxToDp(Activity.GetScreenWidthInPixels());
        // For a 360 dp screen, (360 − 324 − 20) / 2 = 8; for 320 dp it gives −12, which the next
        // line clamps to 0.
        var sideMargin = (screenWidth - 324 - 20) / 2;
        
        return sideMargin < 0 ? 0 : sideMargin;
    }

    private void ShowQtyInputDialog(ProductItemViewModel vm)
    {
        // Inflated without a parent because it becomes the dialog's content view.
        var view = LayoutInflater.Inflate(Resource.Layout.DialogInputText, null);

        var input = view.FindViewById<TextInputEditText>(Resource.Id.input)!;
        input.Text = vm.ItemsInCartCountPresentation;
        // Attached before the dialog is built; OnDismiss detaches it once the dialog is closed.
        input.TextChanged += OnTextChanged;

        void OnDismiss()
        {
            input.TextChanged -= OnTextChanged;
        }
        
        // One listener serves both dismiss and cancel, so the handler is removed whichever way the
        // dialog closes.
        var dsListener = new DialogInterfaceOnDismissListener(OnDismiss);

        var dialog = new AlertDialog.Builder(Context!)
            .SetTitle(vm.QtyDialogTitle)
            .SetMessage(vm.Name)
            .SetPositiveButton(vm.QtyDialogDone, async (_, _) => await vm.OnChangeQtyDoneButtonClick(vm))
            .SetNegativeButton(vm.QtyDialogClose, (_, _) => { })
            .SetView(view)
            .SetOnDismissListener(dsListener)
            .SetOnCancelListener(dsListener)
            .Create()!;

        // A touch outside cancels the dialog, which goes through the cancel listener above.
        dialog.SetCanceledOnTouchOutside(true);
        // The soft keyboard opens with the dialog, and RequestFocus below puts the caret in the
        // input.
        dialog.Window!.SetSoftInputMode(SoftInput.StateVisible);
        dialog.Show();

        input.RequestFocus();

        void OnTextChanged(object? sender, global::Android.Text.TextChangedEventArgs? e)
        {
            // Setting input.Text below raises TextChanged again; this check ends that second call,
            // because the text by then equals ManualInputQty.
            if (input.Text == vm.ManualInputQty) { return; }

            // The view model takes the raw text, and the field is then overwritten with the view
            // model's resulting value.
            vm.OnQtyEnteredManually(vm, input.Text);
            input.Text = vm.ManualInputQty;
            // Переставляем курсор в конец строки
            input.SetSelection(input.Text.Length);
        }
    }
}
