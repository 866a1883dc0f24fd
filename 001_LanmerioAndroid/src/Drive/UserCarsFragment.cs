/*
 * Shows the user's cars as a full-screen list under a toolbar, for managing them rather than
 * picking one. The view model supplies the items and a visual state, and one-way bindings keep the
 * adapter contents and the visible container in sync with them. A tap on a car cell calls
 * EditCarClick and a tap on the add cell calls AddCarClick. The view model's OpenEditCarCommand
 * and OpenAddCarCommand then come back here and open the matching popup as a child fragment.
 * System back presses go to the same handler as the toolbar's navigation button.
 */
using System;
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
using Lanmerio.Common.Common;
using Lanmerio.Common.Drive;
using Lanmerio.Common.Extensions;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.Drive;

internal class UserCarsFragment : BaseToolbarFragment<UserCarsViewModel>
{
    private readonly FragmentFactory _fragmentFactory;

    /// <summary>
    /// Kept for this fragment's whole lifetime, which is longer than the life of its view.
    /// </summary>
    private OnBackPressedCallback? _backPressCallback;

    public UserCarsFragment(Func<Fragment, UserCarsViewModel> newViewModel, FragmentFactory fragmentFactory) : base(
        newViewModel)
    {
        _fragmentFactory = fragmentFactory;
    }

    protected override int LayoutId => Resource.Layout.fragment_user_cars;

    protected override bool HasNavigationButton() => true;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Registered once per fragment instance in OnCreate, with this fragment as its lifecycle
        // owner, so system back runs OnNavigationButtonClick only while the fragment is active.
        _backPressCallback = RequireActivity().OnBackPressedDispatcher.AddCallback(this, OnNavigationButtonClick);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.car_list);
        var progressContainer = view.FindViewById<ViewGroup>(Resource.Id.progress_container);
        var contentContainer = view.FindViewById<ConstraintLayout>(Resource.Id.content_container);
        var errorContainer = view.FindViewById<FrameLayout>(Resource.Id.error_container);
        var errorTitle = view.FindViewById<TextView>(Resource.Id.error_title);
        var errorSubtitle = view.FindViewById<TextView>(Resource.Id.error_subtitle);
        var refreshButton = view.FindViewById<AppCompatButton>(Resource.Id.refresh_button);
        var backButton = contentContainer.FindViewById<Button>(Resource.Id.back_button);

        // The shared content layout has a back button that this screen doesn't use.
        backButton.Visibility = ViewStates.Gone;

        var userCarsAdapter = new ObservableRecyclerAdapter<UserCarsItemViewModel, CachingViewHolder>
        {
            CreateViewHolderDelegate = CreateViewHolderDelegate,
            GetItemViewTypeDelegate = GetItemViewTypeDelegate,
            BindViewHolderDelegate = OnBindSubscription
        };

        recyclerView.SetAdapter(userCarsAdapter);


        var viewSwitch = new VisibilitySwitch<VisualState>(ViewModel.State)
        {
            {VisualState.Loading, progressContainer},
            {VisualState.Error, errorContainer},
            {VisualState.Default, contentContainer}
        };

        ToolbarTitle = ViewModel.Title;

        // Released with the view lifecycle, so a recreated view starts with fresh bindings and
        // nothing left from the old view.
        new EBinding
        {
            () => viewSwitch.SwitchState(ViewModel.State),
            () => userCarsAdapter.DataSource == ViewModel.UserCars
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        
        ViewModel.OpenAddCarCommand
            .Subscribe(OpenAddCarView)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
        
        ViewModel.OpenEditCarCommand
            .Subscribe(OpenEditCarView)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private CachingViewHolder CreateViewHolderDelegate(ViewGroup recyclerView, int cellLayoutId)
    {
        // The layout id arrives as the view type, and attachToRoot is false because RecyclerView
        // attaches item views itself.
        return new CachingViewHolder(LayoutInflater.Inflate(cellLayoutId, recyclerView, false));
    }

    /// <summary>
    /// Returns a layout resource id as the view type, for example item_user_car for Default; any
    /// other type throws, so a new item type needs a layout here.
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

    private void OnBindSubscription(CachingViewHolder viewHolder, UserCarsItemViewModel item, int position,
        CompositeDisposable disposable)
    {
        // No case for other types is needed, because GetItemViewTypeDelegate has already thrown
        // for them before any cell is created.
        switch (item.ViewType)
        {
            case UserCarsItemViewType.Default:
                BindDefaultListItem(viewHolder, item, position, disposable);
                break;
            
            case UserCarsItemViewType.AddNewCar:
                BindAddNewCarListItem(viewHolder, item, position, disposable);
                break;
        };
    }

    private void BindDefaultListItem(CachingViewHolder viewHolder, UserCarsItemViewModel item, int position,
        CompositeDisposable disposable)
    {
        var carNumberTextView = viewHolder.FindCachedView<TextView>(Resource.Id.car_number);
        var carDescriptionTextView = viewHolder.FindCachedView<TextView>(Resource.Id.car_description);
        
        carNumberTextView.Text = item.CarNumber;
        carDescriptionTextView.Text = item.CarName;

        // Unlike the select dialog, a tap anywhere on the cell opens the edit flow and no car is
        // selected.
        new EBinding()
        {
            {viewHolder.ItemView, nameof(View.Click), () =>
            {
                ViewModel.EditCarClick(item);
            }},
        }.AddTo(disposable);
    }
    
    private void BindAddNewCarListItem(CachingViewHolder viewHolder, UserCarsItemViewModel item, int position,
        CompositeDisposable disposable)
    {
        viewHolder.FindCachedView<TextView>(Resource.Id.add_new_car_button_text).Text = ViewModel.AddNewCarButtonText;
        
        // Added to the per-bind disposable so this handler is released with the binding of the
        // recycled holder.
        new EBinding
        {
            { viewHolder.ItemView, nameof(View.Click), ViewModel.AddCarClick }
        }.AddTo(disposable);
    }

    private void OpenAddCarView(CarFormViewModel.Parameter parameter)
    {
        AddCarPopupFragment addCarPopupFragment = _fragmentFactory.Instantiate<AddCarPopupFragment>();
        addCarPopupFragment.Arguments = NavigationParameterExtensions.ToNavBundle(parameter);
        // A child of this fragment, so the popup goes away when this screen is destroyed.
        addCarPopupFragment.Show(ChildFragmentManager, string.Empty);
    }
    
    private void OpenEditCarView(CarFormViewModel.Parameter parameter)
    {
        var editCarPopupFragment = _fragmentFactory.Instantiate<EditCarPopupFragment>();
        editCarPopupFragment.Arguments = NavigationParameterExtensions.ToNavBundle(parameter);
        
        // Uses an empty tag, so the popup can't be found again later by its tag.
        editCarPopupFragment.Show(ChildFragmentManager, string.Empty);
    }
}
