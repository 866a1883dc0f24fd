/*
 * Shows the user's cars in a dialog and lets a caller await the car that ends up chosen. The
 * RecyclerView gets its items from the view model, and each item's view type selects its cell
 * layout. A tap on a car cell calls UpdateCar, a tap on its edit area or on the add cell goes to
 * the view model, and the view model's commands come back here to open child popups or finish.
 * Execute hands out one task that completes once, with the car emitted by UpdatedCarCommand or
 * with null when the fragment is destroyed first.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Activity;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Drive;
using Lanmerio.Common.Extensions;
using EBind;
using System.Reactive.Linq;
using VisibilitySwitch;
using Lanmerio.Common.Common;

namespace Lanmerio.Android.Drive;

internal class SelectCarFragment : BaseDialogFragment<UserCarsViewModel>
{
    private readonly FragmentFactory _fragmentFactory;
    /// <summary>
    /// Completed only through TrySetResult, so whichever of SetResult or OnDestroy runs first
    /// decides the result and later calls are ignored.
    /// </summary>
    private readonly TaskCompletionSource<Lanmerio.Common.Ecom.Drive.Car?> _tcs = new();

    public SelectCarFragment(Func<Fragment, UserCarsViewModel> newViewModel, FragmentFactory fragmentFactory) : base(
        newViewModel)
    {
        _fragmentFactory = fragmentFactory;
    }

    protected override int LayoutId => Resource.Layout.select_vehicle_screen;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.car_list);
        var titleTextView = view.FindViewById<TextView>(Resource.Id.title);
        var closeButton = view.FindViewById<AppCompatImageButton>(Resource.Id.close);
        var progressContainer = view.FindViewById<ViewGroup>(Resource.Id.progress_container);
        
        var contentContainer = view.FindViewById<ConstraintLayout>(Resource.Id.content_container);
        
        var errorContainer = view.FindViewById<FrameLayout>(Resource.Id.error_container);
        var errorTitle = view.FindViewById<TextView>(Resource.Id.error_title);
        var errorSubtitle = view.FindViewById<TextView>(Resource.Id.error_subtitle);

        var refreshButton = view.FindViewById<AppCompatButton>(Resource.Id.refresh_button);
        var backButton = contentContainer.FindViewById<Button>(Resource.Id.back_button);

        // The shared content layout has a back button that this dialog doesn't use.
        backButton.Visibility = ViewStates.Gone;

        titleTextView.Text = ViewModel.Title;

        var userCarsAdapter = new ObservableRecyclerAdapter<UserCarsItemViewModel, CachingViewHolder>
        {
            CreateViewHolderDelegate = CreateViewHolderDelegate,
            GetItemViewTypeDelegate = GetItemViewTypeDelegate,
            BindViewHolderDelegate = OnBindCarCell
        };

        recyclerView.SetAdapter(userCarsAdapter);

        // Shows exactly one of the three containers for the view model's current state, starting
        // from its state at creation.
        var viewSwitch = new VisibilitySwitch<VisualState>(ViewModel.State)
        {
            {VisualState.Loading, progressContainer},
            {VisualState.Error, errorContainer},
            {VisualState.Default, contentContainer}
        };

        // Tied to ViewLifecycleOwner rather than the fragment, so bindings and subscriptions are
        // released when the view is destroyed and are not doubled when the view is recreated.
        new EBinding
        {
            () => viewSwitch.SwitchState(ViewModel.State),
            () => userCarsAdapter.DataSource == ViewModel.UserCars,
            {closeButton, nameof(View.Click), () => Dismiss()},
            {refreshButton, nameof(View.Click), async () => { await ViewModel.LoadUserCars(); }}
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);

        ViewModel.OpenAddCarCommand
            .Subscribe(OpenAddCarView)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
        
        // The only path that completes Execute with a car; the cell click itself doesn't set the
        // result.
        ViewModel.UpdatedCarCommand
            .Subscribe(SetResult)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
        
        ViewModel.OpenEditCarCommand
            .Subscribe(OpenEditCarView)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
    
    private CachingViewHolder CreateViewHolderDelegate(ViewGroup recyclerView, int cellLayoutId)
    {
        // Inflates the layout id chosen by GetItemViewTypeDelegate; attachToRoot is false because
        // RecyclerView adds item views itself.
        return new CachingViewHolder(LayoutInflater.Inflate(cellLayoutId, recyclerView, false));
    }
    
    /// <summary>
    /// Every call returns the same task, so all awaiting callers see one outcome.
    /// </summary>
    public Task<Lanmerio.Common.Ecom.Drive.Car?> Execute()
    {
        return _tcs.Task;
    }

    /// <summary>
    /// Uses the layout resource id as the view type, so CreateViewHolderDelegate can inflate it
    /// directly, for example AddNewCar gives item_add_car; an unknown type throws.
    /// </summary>
    private int GetItemViewTypeDelegate(int position)
    {
        var userCarsItem = ViewModel.UserCars[position];
        return userCarsItem.ViewType switch
        {
            UserCarsItemViewType.Default => Resource.Layout.item_user_car,
            UserCarsItemViewType.AddNewCar => Resource.Layout.item_add_car,
            _ => throw new NotImplementedException($"Cannot resolve any cell layout id for {userCarsItem.ViewType} type")
        };
    }

    private void OnBindCarCell(CachingViewHolder viewHolder, UserCarsItemViewModel item, int position,
        CompositeDisposable disposable)
    {
        if (item.ViewType == UserCarsItemViewType.AddNewCar)
        {
            viewHolder.FindCachedView<TextView>(Resource.Id.add_new_car_button_text).Text =
                ViewModel.AddNewCarButtonText;

            // Handlers go into the per-bind disposable so they are released together with this
            // binding of the reused holder.
            new EBinding
            {
                { viewHolder.ItemView, nameof(View.Click), ViewModel.AddCarClick }
            }.AddTo(disposable);

            // The add-car cell uses a different layout, so the car-field lookups below apply only
            // to default cells.
            return;
        }

        var carNumberTextView = viewHolder.FindCachedView<TextView>(Resource.Id.car_number);
        var carDescriptionTextView = viewHolder.FindCachedView<TextView>(Resource.Id.car_description);
        var containerTextView = viewHolder.FindCachedView<ConstraintLayout>(Resource.Id.containerEdit);

        carNumberTextView.Text = item.CarNumber;
        carDescriptionTextView.Text = item.CarName;

        new EBinding()
        {
            {viewHolder.ItemView, nameof(View.Click), async () => { await ViewModel.UpdateCar(item); }},
            {
                containerTextView, nameof(View.Click), () =>
                {
                    ViewModel.EditCarClick(item);
                }
            }
        }.AddTo(disposable);
    }

    public override void OnDestroy()
    {
        // If no car was chosen, the awaiting caller gets null; if one already was, this call does
        // nothing.
        _tcs.TrySetResult(null);
        base.OnDestroy();
    }

    private void SetResult(Lanmerio.Common.Ecom.Drive.Car car)
    {
        _tcs.TrySetResult(car);
        // The result is set before dismissing so the awaiting caller already has the car when
        // OnDestroy runs.
        Dismiss();
    }

    private void OpenAddCarView(CarFormViewModel.Parameter parameter)
    {
        AddCarPopupFragment addNewCarFragment = _fragmentFactory.Instantiate<AddCarPopupFragment>();
        addNewCarFragment.Arguments = NavigationParameterExtensions.ToNavBundle(parameter);
        // Shown in ChildFragmentManager, so the popup belongs to this dialog and is removed along
        // with it.
        addNewCarFragment.Show(ChildFragmentManager, string.Empty);
    }
    
    private void OpenEditCarView(CarFormViewModel.Parameter parameter)
    {
        EditCarPopupFragment editCarFragment = _fragmentFactory.Instantiate<EditCarPopupFragment>();
        editCarFragment.Arguments = parameter.ToNavBundle();
        editCarFragment.Show(ChildFragmentManager, string.Empty);
    }
}
