/*
 * Shows the user's orders list on Android and routes the user to the screens it links to.
 * OrdersFragment inflates the layout and maps the view model's visual state to one of four views.
 * It binds the texts and buttons, and feeds the view model's Orders into a recycler adapter where
 * each row is a list of orders; row size picks a single-order or multi-order cell. Commands
 * subscribed in OnCreate drive navigation to order details, the catalog tab, the issuing-area
 * popup and the payment web view. OrdersItemHeaderLayout finds its child views once, then fills
 * number, status, changed label and date through OrderItemHeaderUtils.
 */
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Ecom.Cart;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.Profile.Orders.Extensions;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile.Orders.Extensions;
using Google.Android.Material.BottomNavigation;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Lanmerio.Android.Profile.Orders;

/// <summary>
/// Holds no state; status text and both colors come from the status value through the Order
/// extension converters, so the two overloads render a status the same way.
/// </summary>
public class OrderItemHeaderUtils
{
	/// <summary>
	/// Tints the text view's own background, for cells that have no separate status container.
	/// </summary>
	public void SetupStatus(OrderItemViewModel vm, TextView statusTextView)
	{
		statusTextView.Text = OrderEnumExtensions.ConvertToString(vm.Status);
		statusTextView.SetTextColor(OrderConverterExtensions.GetTextArgb(vm.Status));
		statusTextView.BackgroundTintList = ColorStateList.ValueOf(OrderConverterExtensions.GetBackgroundArgb(vm.Status));
	}

	/// <summary>
	/// Tints the enclosing layout rather than the text view, so the color covers the whole status
	/// area.
	/// </summary>
	public void SetupStatus(OrderItemHeaderVm vm, TextView statusTextView, LinearLayout statusLayout)
	{
		statusTextView.Text = OrderEnumExtensions.ConvertToString(vm.Status);
		statusTextView.SetTextColor(OrderConverterExtensions.GetTextArgb(vm.Status));
		statusLayout.BackgroundTintList = ColorStateList.ValueOf(OrderConverterExtensions.GetBackgroundArgb(vm.Status));
	}

	/// <summary>
	/// Only a null label hides the badge; an empty string still leaves it visible. The text is
	/// assigned in both cases.
	/// </summary>
	public void SetupHasChangesLabel(string labelText, LinearLayout isChangedLayout, TextView isChangedTextView)
	{
		isChangedLayout.Visibility = ((labelText != null) ? ViewStates.Visible : ViewStates.Gone);
		isChangedTextView.Text = labelText;
	}

	/// <summary>
	/// Visibility depends only on the flag, so the text is set even while the view is hidden.
	/// </summary>
	public void SetCreatedAt(string text, bool createAtVisible, TextView createdAtTextView)
	{
		createdAtTextView.Visibility = (createAtVisible ? ViewStates.Visible : ViewStates.Gone);
		createdAtTextView.Text = text;
	}
}
internal class OrdersFragment : BaseToolbarFragment<OrdersViewModel>
{
	/// <summary>
	/// Used only to build the issuing-area popup in OpenIssuingZonePopup.
	/// </summary>
	private readonly FragmentFactory _fragmentFactory;

	protected override int LayoutId => Resource.Layout.fragment_orders;

	public OrdersFragment(Func<Fragment, OrdersViewModel> newViewModel, FragmentFactory fragmentFactory)
		: base(newViewModel)
	{
		_fragmentFactory = fragmentFactory;
	}

	protected override bool HasNavigationButton()
	{
		return true;
	}

	public override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		// OnCreate runs once per fragment instance, while OnViewCreated can run again when the
		// view is rebuilt, so these subscriptions are made once, not per view.
		ViewModel!.NavigateNextCommand.SafeSubscribe(OnNavigateNext, this);
		ViewModel!.NavigateCatalogCommand.SafeSubscribe(NavigateToCatalog, this);
		ViewModel!.NavigateToIssuingZonePopup.SafeSubscribe(OpenIssuingZonePopup, this);
		ViewModel!.OpenPaymentCommand.SafeSubscribe(OpenPayment, this);
	}

	public override void OnViewCreated(View view, Bundle savedInstanceState)
	{
		base.OnViewCreated(view, savedInstanceState);
		View loadingView = view.FindViewById(Resource.Id.defaultLoadingView);
		View emptyView = view.FindViewById(Resource.Id.empty_layout);
		View placeholderView = view.FindViewById(Resource.Id.placeholder);
		// The error layout is named contentView here; the title, message, retry and card button
		// lookups below search only inside it.
		View contentView = view.FindViewById(Resource.Id.error_layout);
		TextView emptyMinPriceForOrder = view.FindViewById<TextView>(Resource.Id.orders_min_price);
		Button emptyButton = view.FindViewById<Button>(Resource.Id.empty_button);
		TextView errorMessage = contentView.FindViewById<TextView>(Resource.Id.title);
		TextView errorHint = contentView.FindViewById<TextView>(Resource.Id.message);
		Button retryButton = contentView.FindViewById<Button>(Resource.Id.action_button);
		Button linkToCard = contentView.RequireView<Button>(Resource.Id.show_card_button);
		// Each visual state maps to one view, and SwitchState is driven by ViewModel.State; the
		// initial state is Blank, which maps to the placeholder.
		VisibilitySwitch.VisibilitySwitch<OrdersViewModel.VisualState> visibilitySwitch = new VisibilitySwitch.VisibilitySwitch<OrdersViewModel.VisualState>(OrdersViewModel.VisualState.Blank)
		{
			{ OrdersViewModel.VisualState.Loading, loadingView },
			{ OrdersViewModel.VisualState.Blank, placeholderView },
			{ OrdersViewModel.VisualState.Error, contentView },
			{ OrdersViewModel.VisualState.Empty, emptyView }
		};
		// These texts are assigned once, not bound, so later changes to those view model
		// properties do not reach the views.
		SetUIProperties(view);
		ConfigureOrdersRecyclerView(view);
		// The binding is tied to the view lifecycle's OnDestroy event, so each rebuilt view gets
		// its own binding.
		new EBind.EBinding
		{
			() => emptyMinPriceForOrder.Text == ViewModel.EmptyMinPriceOrderText,
			() => errorMessage.Text == ViewModel.ErrorMessage,
			() => errorHint.Text == ViewModel.ErrorHint,
			() => retryButton.Text == ViewModel.ErrorButtonText,
			() => visibilitySwitch.SwitchState(ViewModel.State),
			{ emptyButton, "Click", ViewModel.NavigateToCatalog },
			{ retryButton, "Click", delegate
			{
				// Retry reloads from the first page with fullscreenThrobber set to false.
				ViewModel.LoadFirstPageOrdersQueued(fullscreenThrobber: false);
			} },
			{ linkToCard, "Click", () => Show<LoyaltyCardPdf417PortraitFragment>() }
		}.AutoDispose(base.ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
	}

	private void SetUIProperties(View view)
	{
		TextView toolbarTitle = view.FindViewById<TextView>(Resource.Id.toolbar_title);
		TextView emptyHint = view.FindViewById<TextView>(Resource.Id.orders_empty_hint);
		Button emptyButton = view.FindViewById<Button>(Resource.Id.empty_button);
		TextView emptyTitle = view.FindViewById<TextView>(Resource.Id.orders_empty_title);
		emptyButton.Text = ViewModel!.EmptyPageButtonText;
		emptyTitle.Text = ViewModel!.EmptyTitleText;
		emptyHint.Text = ViewModel!.EmptyHintText;
		toolbarTitle.Text = ViewModel!.Title;
	}

	private void ConfigureOrdersRecyclerView(View view)
	{
		EndlessRecyclerView endlessRecyclerView = view.FindViewById<EndlessRecyclerView>(Resource.Id.orders_list);
		endlessRecyclerView.SetLayoutManager(new LinearLayoutManager(base.Activity));
		// Each item is a List<OrderItemViewModel>, so one row can hold several orders.
		ObservableRecyclerAdapter<List<OrderItemViewModel>, CachingViewHolder> purchasesAdapter = new ObservableRecyclerAdapter<List<OrderItemViewModel>, CachingViewHolder>
		{
			CreateViewHolderDelegate = CreateViewHolderDelegate,
			GetItemViewTypeDelegate = GetItemViewTypeDelegate,
			BindViewHolderDelegate = BindViewHolderDelegate,
			ClickCallback = OnItemClick
		};
		endlessRecyclerView.SetAdapter(purchasesAdapter);
		new EBind.EBinding
		{
			() => purchasesAdapter.DataSource == ViewModel.Orders
		}.AutoDisposeOnDestroy(base.ViewLifecycleOwner);
		// Set to true once and not changed in this file; LoadNextPage in the view model is what
		// acts on each load-more request.
		endlessRecyclerView.HasNextPage = true;
		endlessRecyclerView.SetOnLoadMoreListener(new OnLoadMoreListener(delegate
		{
			ViewModel!.LoadNextPage();
		}));
	}

	/// <summary>
	/// The view type is a layout resource id, so the same value picks the layout to inflate and the
	/// holder class; any other id throws NotImplementedException.
	/// </summary>
	private CachingViewHolder CreateViewHolderDelegate(ViewGroup recyclerView, int cellLayoutId)
	{
		View itemView = LayoutInflater.Inflate(cellLayoutId, recyclerView, attachToRoot: false);
		return cellLayoutId switch
		{
			Resource.Layout.item_order => new OrdersItemViewHolder(itemView, ViewModel), 
			Resource.Layout.item_order_multi => new MultiOrdersItemViewHolder(itemView, base.Context, ViewModel), 
			_ => throw new NotImplementedException($"Cannot resolve any ViewHolder for {cellLayoutId} cell layout id"), 
		};
	}

	/// <summary>
	/// The test is Count != 1, so a row with 1 order gets item_order, and rows with 0 or 3 orders
	/// both get item_order_multi.
	/// </summary>
	private int GetItemViewTypeDelegate(int position)
	{
		if (ViewModel.Orders[position].Count != 1)
		{
			return Resource.Layout.item_order_multi;
		}
		return Resource.Layout.item_order;
	}

	/// <summary>
	/// Holders of any other type are left unbound.
	/// </summary>
	private void BindViewHolderDelegate(CachingViewHolder holder, List<OrderItemViewModel> model, int position, System.Reactive.Disposables.CompositeDisposable disposable)
	{
		if (holder is OrdersItemViewHolder ordersItemViewHolder)
		{
			ordersItemViewHolder.DoBind(model, disposable);
			return;
		}
		if (holder is MultiOrdersItemViewHolder multiOrdersItemViewHolder)
		{
			multiOrdersItemViewHolder.DoBind(model, disposable);
		}
	}

	private void OnNavigateNext(OrderDetailsViewModel.Parameter parameter)
	{
		// Hides this fragment instead of replacing it, so the list stays in memory for going back.
		// The details fragment gets the parameter as a bundle and this fragment's Id, and the step
		// goes on the back stack.
		base.ParentFragmentManager.BeginTransaction().Hide(this).Add<OrderDetailsFragment>(base.ParentFragment, parameter.ToNavBundle(), null, base.Id)
			.AddToBackStack(null)
			.Commit();
	}

	private void OpenIssuingZonePopup(IssuingAreaViewModel.Parameter parameter)
	{
		// Nothing is shown unless the current activity is an AppCompatActivity.
		if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is AndroidX.AppCompat.App.AppCompatActivity appCompatActivity)
		{
			IssuingAreaPopupFragment issuingAreaPopupFragment = _fragmentFactory.Instantiate<IssuingAreaPopupFragment>();
			issuingAreaPopupFragment.Arguments = parameter.ToNavBundle();
			issuingAreaPopupFragment.Show(appCompatActivity.SupportFragmentManager, null);
			// Assigned after Show; closing through this callback reloads the first page of orders.
			issuingAreaPopupFragment.NavigateToOrders = delegate
			{
				ViewModel!.LoadFirstPageOrdersQueued(fullscreenThrobber: false);
			};
		}
	}

	private void NavigateToCatalog(Unit obj)
	{
		// Switches to the catalog by selecting its bottom navigation item; if the activity has no
		// tab bar view, nothing happens.
		BottomNavigationView bottomNavigationView = base.Activity.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
		if (bottomNavigationView != null)
		{
			bottomNavigationView.SelectedItemId = Resource.Id.catalog_tabbar_item;
		}
	}

	private void OnItemClick(CachingViewHolder vh, List<OrderItemViewModel> vm, int pos)
	{
		// Only single-order rows open details here; rows holding several orders are left to
		// MultiOrdersItemViewHolder. Rows holding no order open nothing.
		if (vm.Count == 1)
		{
			// Count is known to be 1 here, so First cannot throw.
			OrderItemViewModel order = System.Linq.Enumerable.First(vm);
			ViewModel!.NavigateToDetails(order);
		}
	}

	private void OpenPayment(CheckoutWebViewModel.Parameter parameter)
	{
		// Like OnNavigateNext this hides the list and adds onto the back stack, but passes this
		// fragment itself rather than ParentFragment when adding.
		base.ParentFragmentManager.BeginTransaction().AddToBackStack(null).Hide(this)
			.Add<CheckoutWebViewFragment>(this, parameter.ToNavBundle())
			.Commit();
	}
}
public class OrdersItemHeaderLayout : ConstraintLayout
{
	private readonly TextView _createdAtTextView;

	private readonly LinearLayout _isChangedLayout;

	private readonly TextView _isChangedTextView;

	private readonly TextView _numberTextView;

	private readonly LinearLayout _statusLayout;

	private readonly TextView _statusTextView;

	/// <summary>
	/// Each header gets its own helper instance.
	/// </summary>
	private readonly OrderItemHeaderUtils _orderItemHeaderUtils = new OrderItemHeaderUtils();

	public OrdersItemHeaderLayout(Context? context, IAttributeSet? attrs)
		: base(context, attrs)
	{
		// The children are resolved right after inflating the layout named in attrs; Bind relies
		// on these fields being set.
		this.InflateFromLayoutAttribute(context, attrs);
		_statusLayout = this.RequireView<LinearLayout>(Resource.Id.status_layout);
		_statusTextView = this.RequireView<TextView>(Resource.Id.status_text);
		_isChangedLayout = this.RequireView<LinearLayout>(Resource.Id.changed_layout);
		_isChangedTextView = this.RequireView<TextView>(Resource.Id.changed_text);
		_numberTextView = this.RequireView<TextView>(Resource.Id.number);
		_createdAtTextView = this.RequireView<TextView>(Resource.Id.created_at);
	}

	/// <summary>
	/// createdAtVisible defaults to true; passing false hides the date but still sets its text.
	/// </summary>
	public void Bind(OrderItemHeaderVm vm, bool createdAtVisible = true)
	{
		_numberTextView.Text = vm.NumberText;
		_orderItemHeaderUtils.SetupStatus(vm, _statusTextView, _statusLayout);
		_orderItemHeaderUtils.SetupHasChangesLabel(vm.IsChangedLabelText, _isChangedLayout, _isChangedTextView);
		_orderItemHeaderUtils.SetCreatedAt(vm.CreatedAtString, createdAtVisible, _createdAtTextView);
	}
}
