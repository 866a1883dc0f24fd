/*
 * Shows the loyalty purchase history screen: a horizontal strip of filters, a vertical feed of
 * date headers and purchase rows, and one visible pane at a time among loading, data, empty and
 * connection-error panes. The base class builds the view model from the fragment's navigation
 * parameter. OnCreate subscribes once to the view model's navigation commands. OnViewCreated looks
 * up views, sets up two adapters and an EBinding, and ties their disposal to the view lifecycle.
 * Each purchases-feed row passes through three methods in turn: view-model type to layout id,
 * layout id to view holder, and holder type to bind call, so a new row kind needs all three
 * changed together.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Android.LoyaltyProgram.ViewHolders;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using EBind;
using VisibilitySwitch;
using System;
using System.Reactive.Disposables;

namespace Lanmerio.Android.LoyaltyProgram;

/// <summary>
/// The base receives a factory rather than a view model, so the view model is built from this
/// fragment's MyPurchasesViewModel.Parameter navigation argument and the screen must be opened with
/// that parameter.
/// </summary>
internal sealed class MyPurchasesFragment(
    Func<MyPurchasesViewModel.Parameter, MyPurchasesViewModel> newViewModel,
    FragmentFactory fragmentFactory)
    : BaseToolbarFragment<MyPurchasesViewModel>(thisFragment => newViewModel(thisFragment.RequireNavParam<MyPurchasesViewModel.Parameter>()))
{
    private readonly FragmentFactory _fragmentFactory = fragmentFactory;

    protected override int LayoutId => Resource.Layout.fragment_txn_history;

    protected override bool HasNavigationButton() => true;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // These run in OnCreate rather than OnViewCreated, with the fragment as owner, so they are
        // made once per fragment and are not repeated each time the view is recreated.
        ViewModel.OpenOperationDetailsCommand.SafeSubscribe(OpenOperationDetails, this);
        ViewModel.OpenPurchaseDetailsCommand.SafeSubscribe(OpenPurchaseDetails, this);
        ViewModel.OpenDelayedPointsInfoPageCommand.SafeSubscribe(p => NavigateTo<InfoPageFragment, InfoPageViewModel.Parameter>(p), this);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var loadingProgress = view.FindViewById(Resource.Id.main_progress);
        var purchasesLayout = view.FindViewById(Resource.Id.purchases_layout);

        var emptyHistoryView = view.FindViewById(Resource.Id.empty_history_layout);

        var emptyHistoryTitleLabel = view.FindViewById<TextView>(Resource.Id.empty_purchases_title);
        var emptyHistoryDescriptionLabel = view.FindViewById<TextView>(Resource.Id.empty_purchases_description);

        var connectionErrorPane = view.FindViewById(Resource.Id.connection_error_layout);
        var connectionErrorText = connectionErrorPane.FindViewById<TextView>(Resource.Id.connection_error_text);
        var connectionErrorImage = connectionErrorPane.FindViewById<ImageView>(Resource.Id.connection_error_image);
        var connectionErrorPaneTime = connectionErrorPane.FindViewById<Group>(Resource.Id.time_of_request_pane);
        // The request time inside the error pane stays hidden; the last server response time is
        // shown by the separate time_of_last_comarch_responce view bound below.
        connectionErrorPaneTime.Visibility = ViewStates.Gone;

        var filtersTitleLabel = view.FindViewById<TextView>(Resource.Id.filters_title_label);
        var filtersRecycler = view.FindViewById<RecyclerView>(Resource.Id.filters_recycler);
        var purchasesRecycler = view.FindViewById<RecyclerView>(Resource.Id.purchases_recycler);

        var timeOfLastComarchResponce = view.FindViewById<LinearLayout>(Resource.Id.time_of_last_comarch_responce);
        var timeText = view.FindViewById<TextView>(Resource.Id.time_of_last_comarch_responce_text);

        var delayedPointsLayout = view.RequireView<ViewGroup>(Resource.Id.delayed_points_layout);
        var delayedPointsTitleLabel = delayedPointsLayout.RequireView<TextView>(Resource.Id.delayed_points_title);
        var delayedPointsDescriptionLabel = delayedPointsLayout.RequireView<TextView>(Resource.Id.delayed_points_description);
        var delayedPointsLinkLabel = delayedPointsLayout.RequireView<TextView>(Resource.Id.delayed_points_link);

        ToolbarTitle = ViewModel.ScreenTitle;
        delayedPointsTitleLabel.Text = (ViewModel.DelayedPointsTitle);
        delayedPointsDescriptionLabel.Text = (ViewModel.DelayedPointsDescription);
        // The bitwise OR adds underlining while keeping the label's existing paint flags.
        delayedPointsLinkLabel.PaintFlags |=
            PaintFlags.UnderlineText;
        delayedPointsLinkLabel.Text = (ViewModel.DelayedPointsLink);

        connectionErrorText.AddScrollBehaviour(true);

        emptyHistoryTitleLabel.Text = ViewModel.EmptyHistoryTitle;
        emptyHistoryDescriptionLabel.Text = ViewModel.EmptyHistoryDescription;

        // Each state owns exactly one view. The switch starts in Loading so the spinner shows
        // before the first binding pass sets ViewModel.State.
        var visibilitySwitch = new VisibilitySwitch<VisualState>(VisualState.Loading)
        {
            { VisualState.Loading, loadingProgress },
            { VisualState.Data, purchasesLayout },
            { VisualState.NoData, emptyHistoryView },
            { VisualState.ConnectionError, connectionErrorPane },
        };

        // Disposables returned for the linked text are released when the view, not the fragment,
        // is destroyed, matching the view's lifetime.
        connectionErrorText.SetLinkedHtml(ViewModel.ConnectionErrorText, ViewModel.HandleLink)
            .AutoDisposeAllOnDestroy(ViewLifecycleOwner);

        filtersRecycler.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false));
        var filtersAdapter = new ObservableRecyclerAdapter<FilterItemViewModel, FilterItemViewHolder>
        {
            CellLayoutId = Resource.Layout.filter_item,
            BindViewHolderDelegate = OnBindFilters,
            ClickCallback = OnFilterItemClick
        };

        filtersRecycler.SetAdapter(filtersAdapter);

        purchasesRecycler.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));

        var purchasesAdapter = new ObservableRecyclerAdapter<FeedItemViewModel, CachingViewHolder>
        {
            CreateViewHolderDelegate = CreateViewHolderDelegate,
            GetItemViewTypeDelegate = GetItemViewTypeDelegate,
            BindViewHolderDelegate = BindViewHolderDelegate,
            ClickCallback = OnItemClick
        };

        purchasesRecycler.SetAdapter(purchasesAdapter);

        // In this one-way binding, each "==" lambda pushes the view-model value into the view
        // property. The method-call lambdas are re-run as their inputs change. The final entry
        // routes the link label's Click event to the command trigger.
        new EBinding
        {
            EqualityFlag.OneWay,

            //--Visibility of loading state
            () => visibilitySwitch.SwitchState(ViewModel.State),

            //--Connection error image
            () => connectionErrorImage.FromUrlWithPlaceholder(ViewModel.ConnectionErrorImage, Resource.Drawable.generalError),

            //Visibility of comarch's last server communication time
            () => timeText.Text == ViewModel.TimeOfLastComarchResponse,
            () => timeOfLastComarchResponce.Visibility == Converter.BoolToVisible(ViewModel.IsComarchConnectionLost),

            //--Filters title
            () => filtersTitleLabel.Text == ViewModel.FiltersPane.OperationType,
            //--Filters data binding
            () => filtersAdapter.DataSource == ViewModel.FiltersPane.Filters,

            //--Items data binding
            () => purchasesAdapter.DataSource == ViewModel.ItemsCollection,

            () => OnActiveFilterChanged(filtersRecycler, ViewModel.FiltersPane.ActiveFilter),

            () => delayedPointsLayout.Visibility == BoolToVisibilityExtensions.ToVisibility(ViewModel.DelayedPointsVisible),
            { delayedPointsLinkLabel, nameof(delayedPointsLinkLabel.Click), ViewModel.OpenDelayedPointsInfoPageCommand.Trigger },
        }
        .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Keeps the selected filter on screen. For example, if the active filter sits at index 3 of
    /// Filters, the strip scrolls to position 3. A filter not found in the list returns -1 and the
    /// scroll is skipped.
    /// </summary>
    private void OnActiveFilterChanged(RecyclerView filtersRecycler, FilterItemViewModel activeFilter)
    {
        int index = ViewModel.FiltersPane.Filters.IndexOf(activeFilter);
        if (index < 0)
        {
            return;
        }

        filtersRecycler.GetLayoutManager().ScrollToPosition(index);
    }

    /// <summary>
    /// cellLayoutId is the view type produced by GetItemViewTypeDelegate, so the layout id also
    /// acts as the view type. Any new layout returned there needs a matching case here, or creation
    /// throws.
    /// </summary>
    private CachingViewHolder CreateViewHolderDelegate(ViewGroup recyclerView, int cellLayoutId)
    {
        var view = LayoutInflater.Inflate(cellLayoutId, recyclerView, false);

        return cellLayoutId switch
        {
            Resource.Layout.date_item => new DateItemViewHolder(view),
            Resource.Layout.purchase_item => new PurchaseItemViewHolder(view),
            Resource.Layout.purchase_delayed_points_item => new PurchaseDelayedPointsItemViewHolder(view),
            _ => throw new NotImplementedException($"Cannot resolve any ViewHolder for {cellLayoutId} cell layout id"),
        };
    }

    /// <summary>
    /// The type check is exact, not "is", so a subclass of either view model reaches the throw.
    /// Each returned value must be handled by CreateViewHolderDelegate.
    /// </summary>
    private int GetItemViewTypeDelegate(int position)
    {
        Type type = ViewModel.ItemsCollection[position].GetType();

        if (type == typeof(DateItemViewModel))
        {
            return Resource.Layout.date_item;
        }

        if (type == typeof(PurchaseItemViewModel))
        {
            // One screen-wide flag, not each item, decides between the delayed-points row layout
            // and the plain purchase layout.
            return ViewModel.DelayedPointsVisible ? Resource.Layout.purchase_delayed_points_item : Resource.Layout.purchase_item;
        }

        throw new NotImplementedException($"Cannot resolve any cell layout id for {type} type");
    }

    /// <summary>
    /// The holder type decides the cast of the model. This relies on GetItemViewTypeDelegate having
    /// paired DateItemViewModel with date_item and PurchaseItemViewModel with both purchase
    /// layouts. A holder matching none of the three is left unbound without error.
    /// </summary>
    private void BindViewHolderDelegate(CachingViewHolder holder, FeedItemViewModel model, int position, CompositeDisposable disposable)
    {
        if (holder is DateItemViewHolder dateItemViewHolder)
        {
            dateItemViewHolder.DoBind((DateItemViewModel)model, disposable);
            return;
        }

        if (holder is PurchaseItemViewHolder purchaseItemViewHolder)
        {
            purchaseItemViewHolder.DoBind(Context!, (PurchaseItemViewModel)model, disposable);
            return;
        }

        if (holder is PurchaseDelayedPointsItemViewHolder delayedPurchaseItemViewHolder)
        {
            delayedPurchaseItemViewHolder.DoBind(Context!, (PurchaseItemViewModel)model, disposable);
        }
    }

    /// <summary>
    /// The adapter position is passed on unchanged, so it indexes the same ItemsCollection the
    /// adapter is bound to. The view model decides which detail command, if any, to raise.
    /// </summary>
    private void OnItemClick(CachingViewHolder cachingViewHolder, FeedItemViewModel feedItemViewModel, int position)
    {
        ViewModel.OnPurchaseItemsSelected(feedItemViewModel, position);
    }

    private void OnBindFilters(FilterItemViewHolder vh, FilterItemViewModel vm, int pos, CompositeDisposable disposable)
    {
        vh.DoBind(vm, disposable);
    }

    /// <summary>
    /// Selection is handed to the clicked filter's view model along with the holder's current model
    /// and position. The active-filter binding then re-runs OnActiveFilterChanged.
    /// </summary>
    private void OnFilterItemClick(FilterItemViewHolder vh, FilterItemViewModel vm, int pos)
    {
        vm.OnItemsSelected(vh.Model, pos);
    }

    /// <summary>
    /// The purchase details screen is opened as a full navigation step through the base class. The
    /// operation details screen below is shown as a dialog instead.
    /// </summary>
    private void OpenPurchaseDetails(PurchaseDetailsViewModel.Parameter parameter)
    {
        NavigateTo<PurchaseDetailsFragment, PurchaseDetailsViewModel.Parameter>(parameter);
    }

    private void OpenOperationDetails(OperationDetailsViewModel.Parameter parameter)
    {
        // Creating the fragment through the injected factory rather than with "new" lets it
        // receive its constructor dependencies. The parameter travels in the Arguments bundle, and
        // the dialog is shown on the activity's fragment manager with no tag.
        var operationDetailsFragment = _fragmentFactory.Instantiate<OperationDetailsFragment>();
        operationDetailsFragment.Arguments = parameter.ToNavBundle();
        operationDetailsFragment.Show(RequireActivity().SupportFragmentManager, null);
    }
}
