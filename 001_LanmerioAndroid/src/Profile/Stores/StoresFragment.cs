/*
 * Shows stores either as a list or as map placemarks, switching between them with the view model's
 * ContentState, while a VisibilitySwitch driven by ViewModel.State picks the content, loading,
 * error or empty panel. OnCreate initialises MapKit once per process through a static flag on
 * MainActivity. OnViewCreated finds the views, binds them to the view model with EBinding and
 * subscribes to the view model's command streams, all tied to the view lifecycle. Those commands
 * drive navigation: store details and search are added over this fragment with a back stack entry,
 * while the filter and the mini store card open as dialogs. Map placemarks carry the store Id so a
 * tap is routed back to the view model.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.Stores;
using Lanmerio.Common.Profile.Stores.Enums;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Microsoft.Maui.Devices.Sensors;
using VisibilitySwitch;
using Com.Yandex.Mapkit;
using Com.Yandex.Mapkit.Geometry;
using Com.Yandex.Mapkit.Map;
using Com.Yandex.Mapkit.Mapview;
using Com.Yandex.Runtime.Ui_view;
using YandexAnimation = Com.Yandex.Mapkit.Animation;

namespace Lanmerio.Android.Profile.Stores;

/// <summary>
/// Implements IMapObjectTapListener so the fragment itself can be registered on every placemark
/// that UpdateMap adds.
/// </summary>
internal sealed class StoresFragment : BaseToolbarFragment<StoresViewModel>, IMapObjectTapListener
{
    /// <summary>
    /// Kept as a field because ChangeFilterIcon updates it from view model events outside
    /// OnViewCreated.
    /// </summary>
    private ImageView _filterImage;
    /// <summary>
    /// Assigned in ConfigureStoresList during OnViewCreated; OnStart, OnStop and UpdateMap use it
    /// and rely on that having run first.
    /// </summary>
    private MapView _mapView;
    /// <summary>
    /// Used only to create the mini store popup in OpenStoreDetailsMini.
    /// </summary>
    private readonly FragmentFactory _fragmentFactory;

    public StoresFragment(Func<Fragment, StoresViewModel> newViewModel, FragmentFactory fragmentFactory)
        : base(newViewModel)
    {
        _fragmentFactory = fragmentFactory;
    }

    protected override int LayoutId => Resource.Layout.fragment_stores;

    protected override bool HasNavigationButton() => true;
    protected override bool HasRightButton() => true;

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The flag is static on MainActivity, so later instances of this fragment skip setting the
        // key and initialising MapKit again.
        if(!MainActivity.MapKitInitialized)
        {
            MainActivity.MapKitInitialized = true;
            MapKitFactory.SetApiKey(ViewModel.YandexMapKey);
            MapKitFactory.Initialize(RequireActivity());
        }
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var headerSearchView = view.FindViewById<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.searchView);
        var storeContent = view.FindViewById<View>(Resource.Id.store_fragment_content);
        var storeEmpty = view.FindViewById<View>(Resource.Id.store_fragment_empty);
        var storeLoading = view.FindViewById<View>(Resource.Id.store_fragment_loading);
        var storeError = view.FindViewById<View>(Resource.Id.store_fragment_loading_and_error);
        var errorMessage = storeError.FindViewById<TextView>(Resource.Id.store_fragment_error);
        var errorHint = storeError.FindViewById<TextView>(Resource.Id.store_fragment_error_hint);
        var errorButton = storeError.FindViewById<Button>(Resource.Id.store_fragment_btnRetry);
        var resetSearchButton = storeError.RequireView<Button>(Resource.Id.store_fragment_reset_search);
        errorButton.Text = ViewModel.ErrorButtonText;

        // Tints the hint of the text field inside the SearchView, which is looked up by its own id
        // rather than exposed by the SearchView.
        headerSearchView.FindViewById<AutoCompleteTextView>(Resource.Id.search_src_text)
            .SetHintTextColor(ContextCompat.GetColorStateList(Activity, Resource.Color.lanmerioSummerColor));
        headerSearchView.QueryHint = ViewModel.SearchQueryHint;
        _filterImage = view.FindViewById<ImageView>(Resource.Id.store_fragment_filter);

        // The screen starts in the InProgress state until the view model's State binding switches it.
        var visibilitySwitch = new VisibilitySwitch<StoresViewModel.VisualState>(StoresViewModel.VisualState.InProgress)
        {
            {StoresViewModel.VisualState.Default, storeContent},
            {StoresViewModel.VisualState.InProgress, storeLoading},
            {StoresViewModel.VisualState.Error, storeError},
            {StoresViewModel.VisualState.Empty, storeEmpty}
        };

        // ConfigureStoresList must run before any map update arrives, since it assigns _mapView
        // and only then subscribes to OnMapUpdate.
        SetUI(view);

        ConfigureTabs(view);
        ConfigureStoresList(view);

        ConfigureReactive();

        // Expressions of the form view property == view model property are one-way bindings into
        // the view; the Add overloads with an event name wire clicks to view model methods. All
        // are released when the view lifecycle ends.
        new EBinding()
           .Add(() => errorMessage.Text == ViewModel.ErrorMessage)
           .Add(() => errorHint.Text == ViewModel.ErrorHint)
           .Add(() => _filterImage.SetVisibility(ViewModel.IsFilterButtonActive))
           .Add(_filterImage, nameof(_filterImage.Click), ViewModel.OpenFilter)
           .Add(() => visibilitySwitch.SwitchState(ViewModel.State))
           .Add(errorButton, nameof(errorButton.Click), ViewModel.Retry)
           .Add(resetSearchButton, nameof(resetSearchButton.Click), () => Show<LoyaltyCardPdf417PortraitFragment>())
           .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Clicking the header opens a separate search fragment rather than searching inside this
        // screen.
        headerSearchView.SetOnClickListener(new ViewOnClickListener(view => { OnOpenSearch(); }));
        // Called after ConfigureReactive has subscribed to OnChangeFilterIcon, so an icon value it
        // may emit already reaches ChangeFilterIcon.
        ViewModel.RestoreFilterIcon();
    }

    /// <summary>
    /// The MapKit instance and the map view are started here and stopped in OnStop, following the
    /// fragment's visible lifetime.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();
        MapKitFactory.Instance.OnStart();
        _mapView.OnStart();
    }

    public override void OnStop()
    {
        base.OnStop();
        MapKitFactory.Instance.OnStop();
        _mapView.OnStop();
    }

    /// <summary>
    /// UserData holds the store Id set in UpdateMap, so the int cast holds for these placemarks.
    /// The async open runs fire-and-forget because the listener must return synchronously;
    /// returning true reports the tap as handled.
    /// </summary>
    public bool OnMapObjectTap(IMapObject p0, Point p1)
    {
        ViewModel.OpenMiniStore((int)p0.UserData).SafeFireAndForget();
        return true;
    }

    private void ConfigureReactive()
    {
        ViewModel.NavigateNextCommand.SafeSubscribe(OnNavigateNext, ViewLifecycleOwner);
        ViewModel.OpenFilterCommand.SafeSubscribe(OpenFilter, ViewLifecycleOwner);
        ViewModel.OnChangeFilterIcon.SafeSubscribe(ChangeFilterIcon, ViewLifecycleOwner);
        ViewModel.OnOpenMiniStore.SafeSubscribe(OpenStoreDetailsMini, ViewLifecycleOwner);
    }

    private void ChangeFilterIcon(bool isApplied)
    {
        // Guards against an icon event arriving before OnViewCreated has assigned the image.
        if(_filterImage is not null)
        {
            _filterImage.SetImageResource(isApplied ? Resource.Drawable.filter_active : Resource.Drawable.filter_default);
        }
    }

    /// <summary>
    /// The adapter reads ViewModel.Stores, and the bindings below show the list only for
    /// StoresContentState.List and the map only for StoresContentState.Map.
    /// </summary>
    private void ConfigureStoresList(View view)
    {
        var storesRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.store_fragment_recycler_view);
        var storesAdapter = new ObservableRecyclerAdapter<StoresItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.cell_stores_list,
            DataSource = ViewModel.Stores,
            BindViewHolderDelegate = OnBindStore,
            ClickCallback = OnItemClick
        };

        storesRecyclerView.SetAdapter(storesAdapter);

        _mapView = view.FindViewById<MapView>(Resource.Id.store_fragment_mapview);

        new EBinding()
           .Add(() => storesRecyclerView.Visibility == Converter.BoolToVisible(ViewModel.ContentState == StoresContentState.List))
           .Add(() => _mapView.Visibility == Converter.BoolToVisible(ViewModel.ContentState == StoresContentState.Map))
           .AutoDisposeOnDestroy(ViewLifecycleOwner);

        ViewModel.OnMapUpdate.SafeSubscribe(UpdateMap, ViewLifecycleOwner);
    }

    /// <summary>
    /// Clears all map objects first so repeated updates do not stack placemarks, then moves the
    /// camera to moveTo with the view model's zoom, azimuth and tilt. One ViewProvider built from
    /// the marker drawable is shared by every placemark. With three stores, three placemarks are
    /// added, each tagged with its Id and this fragment as tap listener.
    /// </summary>
    private void UpdateMap(Location moveTo)
    {
        _mapView.Map.MapObjects.Clear();

        var viewProvider = new ViewProvider(new View(Context)
        {
            Background = Context.GetDrawable(Resource.Drawable.mappin_marker)
        });

        _mapView.Map.Move(new CameraPosition(new Point(moveTo.Latitude, moveTo.Longitude), ViewModel.MapZoom,
                              ViewModel.Azimuth, ViewModel.Tilt),
                          new YandexAnimation(YandexAnimation.Type.Smooth, 0.0f), null);

        foreach(var item in ViewModel.Stores)
        {
            var placemark = _mapView.Map.MapObjects.AddPlacemark(new Point(item.Latitude, item.Longitude), viewProvider);
            placemark.UserData = item.Id;
            placemark.AddTapListener(this);
        }
    }

    /// <summary>
    /// The per-bind disposable collects the click binding and the route subscription, so a recycled
    /// holder drops the handlers of its previous item.
    /// </summary>
    private void OnBindStore(CachingViewHolder viewHolder, StoresItemViewModel item, int position, CompositeDisposable disposable)
    {
        var nameText = viewHolder.FindCachedView<TextView>(Resource.Id.store_name);
        var addressText = viewHolder.FindCachedView<TextView>(Resource.Id.store_address);
        var scheduleFrom = viewHolder.FindCachedView<TextView>(Resource.Id.store_schedule);
        var iconNav = viewHolder.FindCachedView<ImageView>(Resource.Id.icon_navigator_cell_store);
        var distanceLinearLayout = viewHolder.FindCachedView<LinearLayout>(Resource.Id.cell_store_distance_linear_layout);
        var distanceLabelView = viewHolder.FindCachedView<TextView>(Resource.Id.cell_store_distance_label_view);
        var storeDistanceContainer = viewHolder.FindCachedView<LinearLayout>(Resource.Id.store_distance_container);

        // The distance row is shown only when the view model has a location and the item has a
        // distance; otherwise it is removed from layout.
        if(ViewModel.IsLocationGetted && item.IsDistanceExist)
        {
            distanceLinearLayout.Visibility = ViewStates.Visible;
            distanceLabelView.Text = item.DistanceText;
        } else
        {
            distanceLinearLayout.Visibility = ViewStates.Gone;
        }

        if(!item.IsScheduleExist)
        {
            iconNav.Visibility = ViewStates.Invisible;
        }

        nameText.Text = item.NameText;
        addressText.Text = item.AddressText;
        scheduleFrom.Text = item.ScheduleText;

        new EBinding()
           .Add(storeDistanceContainer, nameof(storeDistanceContainer.Click), item.BuildRoute)
           .AddTo(disposable);

        // Route requests are observed on the main thread because BuildRoute starts an activity.
        item.BuildRouteCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(location =>
            {
                BuildRoute(location, item.ExternalAppChooseText);
            })
            .AddTo(disposable);
    }

    /// <summary>
    /// Wraps the route intent in a chooser titled with the item's text so the user can pick which
    /// app builds the route.
    /// </summary>
    private void BuildRoute(Location location, string title)
    {
        var intent = IntentHelper.GetBuildRouteIntent(location.Latitude, location.Longitude);
        RequireContext().StartActivity(Intent.CreateChooser(intent, title));
    }

    /// <summary>
    /// ForceChecked keeps both toggle buttons in step with ContentState, whichever side changed it.
    /// </summary>
    private void ConfigureTabs(View view)
    {
        var listButton = view.FindViewById<MaterialButton>(Resource.Id.store_fragment_list_button);
        var mapButton = view.FindViewById<MaterialButton>(Resource.Id.store_fragment_map_button);

        listButton.Text = ViewModel.ListButtonText;
        mapButton.Text = ViewModel.MapButtonText;

        new EBinding()
           .Add(() => listButton.ForceChecked(ViewModel.ContentState == StoresContentState.List))
           .Add(() => mapButton.ForceChecked(ViewModel.ContentState == StoresContentState.Map))
           .Add(listButton, nameof(listButton.Click), ViewModel.TabListClick)
           .Add(mapButton, nameof(mapButton.Click), ViewModel.TabMapClick)
           .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Static texts read once from the view model; they have no bindings and will not change later.
    /// </summary>
    private void SetUI(View view)
    {
        var toolbarTitle = view.FindViewById<TextView>(Resource.Id.toolbar_title);
        var description = view.FindViewById<TextView>(Resource.Id.store_fragment_hint);
        var emptyTitle = view.FindViewById<TextView>(Resource.Id.store_fragment_empty_title);

        emptyTitle.Text = ViewModel.EmptyTitleText;
        description.Text = ViewModel.EmptyHintText;
        toolbarTitle.Text = ViewModel.Title;
    }

    private void OnItemClick(CachingViewHolder vh, StoresItemViewModel vm, int pos)
    {
        ViewModel.NavigateToDetails(vm);
    }

    /// <summary>
    /// Hides rather than replaces this fragment and adds a back stack entry, so Back removes the
    /// details and shows this screen again with its state.
    /// </summary>
    private void OnNavigateNext(StoreDetailsViewModel.Parameter parameter)
    {
        ParentFragmentManager.BeginTransaction()
                             .Hide(this)
                             .Add<StoreDetailsFragment>(this, parameter.ToNavBundle())
                             .AddToBackStack(null)
                             .Commit();
    }

    /// <summary>
    /// The factory lambda ignores the fragment it receives and returns the view model the command
    /// supplied; this fragment is set as the dialog's target.
    /// </summary>
    private void OpenFilter(StoresFilterViewModel storesFilterViewModel)
    {
        var fragment = new StoresFilterFragment(_ => storesFilterViewModel);
        fragment.SetTargetFragment(this, 0);

        fragment.Show(ParentFragmentManager, null);
    }

    /// <summary>
    /// Uses the same hide, add and back stack pattern as OnNavigateNext, with no arguments passed
    /// to the search fragment.
    /// </summary>
    private void OnOpenSearch()
    {
        ParentFragmentManager.BeginTransaction()
                             .Hide(this)
                             .Add<StoresSearchFragment>(
                                  this,
                                  null,
                                  123,
                                  null)
                             .AddToBackStack(null)
                             .Commit();
    }

    /// <summary>
    /// Shown through ChildFragmentManager, so the popup belongs to this fragment rather than its
    /// parent.
    /// </summary>
    private void OpenStoreDetailsMini(StoreDetailsMiniViewModel.Parameter parameter)
    {
        var fragment = _fragmentFactory.Instantiate<PopupStoreDetailsMini>();
        fragment.Arguments = parameter.ToNavBundle();
        fragment.Show(ChildFragmentManager, null);
    }
}
