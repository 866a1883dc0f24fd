/*
 * Shows catalog categories as a list whose rows expand in place, using a CategoryViewModel built
 * from the navigation parameter. OnCreate subscribes to the view model's navigate and dismiss
 * streams for the fragment's lifetime. OnViewCreated wires up the toolbar, search view and
 * recycler, and binds the view model's State and Categories for the life of the view. A navigate
 * event hides this fragment and opens a products fragment on the back stack.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Catalog;

class CategoryFragment : BaseToolbarFragment<CategoryViewModel>
{
	/// <summary>
	/// The base class gets a factory that receives the fragment and builds the view model from that
	/// fragment's required navigation parameter.
	/// </summary>
	public CategoryFragment(Func<CategoryViewModel.Parameter, CategoryViewModel> newViewModel) : base(thisFragment =>
		newViewModel(thisFragment.RequireNavParam<CategoryViewModel.Parameter>()))
	{
	}

	protected override int LayoutId { get; } = Resource.Layout.fragment_category_layout;
	protected override bool HasNavigationButton() => true;

	public override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);

		// These subscriptions belong to the fragment, not its view, so they survive view
		// recreation. ObserveOn moves the fragment transactions and back navigation onto the main
		// thread.
		ViewModel.NavigateNextCommand.ObserveOn(MainThread.Scheduler).Subscribe(OnNavigateNext).AutoDispose(this);
		ViewModel.OnDismiss.ObserveOn(MainThread.Scheduler).Subscribe(_ => OnNavigationButtonClick()).AutoDispose(this);
	}

	public override void OnViewCreated(View view, Bundle savedInstanceState)
	{
		base.OnViewCreated(view, savedInstanceState);

		var toolbar = view.RequireView<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_child_category);
		var recycler = view.RequireView<RecyclerView>(Resource.Id.recycler);
		var searchView = view.RequireView<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.searchview);
		var appBarLayout = view.RequireView<Google.Android.Material.AppBar.AppBarLayout>(Resource.Id.m_list_unf_appbar);

		var progressBar = view.FindViewById(Resource.Id.progress_bar);

		(this.Activity as AndroidX.AppCompat.App.AppCompatActivity)?.SetSupportActionBar(toolbar);

		recycler.SetLayoutManager(new LinearLayoutManager(this.Activity));
		var categoryAdapter = new ObservableRecyclerAdapter<Lanmerio.Common.Home.CategoryItemViewModel, ExpandableCategoryViewHolder>
		{
			CellLayoutId = Resource.Layout.expandable_category_item_layout,
			BindViewHolderDelegate = this.OnBindCategory,
			ClickCallback = this.OnCategoryClicked,
		};
		recycler.SetAdapter(categoryAdapter);

		searchView.SetOnClickListener(new ViewOnClickListener(OnOpenSearch));
		searchView.QueryHint = ViewModel.SearchPlaceholder;

		this.ToolbarTitle = ViewModel.Title;

		// Data is the initial state. NoData lists no views, and the progress bar is registered
		// under Loading, so it shows only in that state.
		var visibilitySwitch = new VisibilitySwitch.VisibilitySwitch<VisualState>(VisualState.Data)
		{
			{ VisualState.NoData},
			{ VisualState.Loading, progressBar },
		};

		var ebinder = new EBind.EBinding();

		// Runs SwitchState again whenever ViewModel.State changes, so the progress bar is visible
		// only while loading.
		ebinder.Add(() => visibilitySwitch.SwitchState(ViewModel.State));
		ebinder.Add(EBind.EqualityFlag.Force);
		ebinder.Add(() => categoryAdapter.DataSource == ViewModel.Categories);

		// Tying the bindings to the view lifecycle drops them when the view is destroyed. A
		// recreated view binds again in OnViewCreated.
		ebinder.AutoDispose(this.ViewLifecycleOwner);
	}

	private void OnCategoryClicked(ExpandableCategoryViewHolder vh, Lanmerio.Common.Home.CategoryItemViewModel vm, int pos)
	{
		// Whether a tap expands, collapses or does nothing is decided by the view model.
		ViewModel.ToggleCategoryIfNeeded(vm);
	}

	private void OnBindCategory(ExpandableCategoryViewHolder holder, Lanmerio.Common.Home.CategoryItemViewModel model, int position, CompositeDisposable disposable)
	{
		var titleLabel = holder.RequireCachedView<global::Android.Widget.TextView>(Resource.Id.category_title);
		var productsCountLabel = holder.RequireCachedView<global::Android.Widget.TextView>(Resource.Id.products_count);
		var chevron = holder.RequireCachedView<View>(Resource.Id.chevron);

		titleLabel.Text = model.Title;
		// The product count is hidden on every row.
		productsCountLabel.Visibility = ViewStates.Gone;
		// Holders are recycled between top-level and subcategory rows, so this flag must be reset
		// on every bind.
		holder.IsSubCategory = model is SubCategoryItemViewModel;

		var ebinder = new EBind.EBinding();
		// Binds the chevron's Activated state to IsExpanded. The binding goes into the per-bind
		// disposable, so it is released when the holder is rebound.
		ebinder.Add(() => chevron.Activated == model.IsExpanded);
		ebinder.AddTo(disposable);
	}

	private void OnNavigateNext(BrokerToken parameter)
	{
		// Hide keeps this fragment and its state alive beneath the products fragment. Together
		// with AddToBackStack, pressing Back shows the category list again.
		var fm = this.ParentFragmentManager.BeginTransaction()
		.Hide(this)
		.Add<CatalogProductsFragment>(this.ParentFragment, parameter.ToNavBundle(), null, Resource.Id.container_fragment)
		 ;

		fm.AddToBackStack(null).Commit();
	}

	private void OnOpenSearch(View obj)
	{
		// The search fragment is added on top without hiding this one.
		var fm = this.ParentFragmentManager.BeginTransaction()
		.Add<Catalog.Search.SearchProductsResultFragment>(this, null, null, Resource.Id.container_fragment)
		 ;

		fm.AddToBackStack(null).Commit();
	}
}

public class ExpandableCategoryViewHolder : CachingViewHolder
{
	private bool _isSubCategory;
	private readonly global::Android.Widget.TextView _titleLabel;

	public ExpandableCategoryViewHolder(View itemView) : base(itemView)
	{
		this._titleLabel = itemView.RequireView<global::Android.Widget.TextView>(Resource.Id.category_title);
	}

	public bool IsSubCategory {
		get => this._isSubCategory;
		set
		{
			this._isSubCategory = value;
			// Subcategory titles get 20dp of left padding, while top-level titles get none. The
			// other paddings are kept.
			this._titleLabel.SetPadding(value ? Converter.DpToPx(20) : 0, this._titleLabel.PaddingTop, this._titleLabel.PaddingRight, this._titleLabel.PaddingBottom);
			this._titleLabel.Selected = value;
			// Subcategory titles use 14sp text and top-level titles use 16sp.
			this._titleLabel.SetTextSize(global::Android.Util.ComplexUnitType.Sp, value ? 14 : 16);
		}
	}
}
