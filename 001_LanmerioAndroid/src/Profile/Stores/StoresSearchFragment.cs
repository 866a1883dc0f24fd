/*
 * Provides a store search screen: a search box writes its query into the view model, and the
 * results list, a loading stub and an empty stub are switched by the view model's search state.
 * Tapping a row asks the view model to navigate, and its NavigateNextCommand then hides this
 * fragment and adds a details fragment on the back stack. Tapping a row's location area starts a
 * chooser for a route intent. Keyboard focus is requested when the fragment starts visible or is
 * shown again, and the keyboard is hidden on pause.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.Stores;
using EBind;
using AndroidX.Fragment.App;
using Lanmerio.Android.Extensions;
using VisibilitySwitch;

namespace Lanmerio.Android.Profile.Stores
{
    sealed class StoresSearchFragment : BaseToolbarFragment<StoresSearchViewModel>
    {
        /// <summary>
        /// Assigned in OnViewCreated; OnStart, OnPause and OnHiddenChanged dereference it, so they
        /// depend on the view having been created first.
        /// </summary>
        CustomSearchView _searchView = null!;
        
        public StoresSearchFragment(Func<Fragment, StoresSearchViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_stores_search;

        protected override bool HasNavigationButton() => true;

        protected override int GetNavigationButtonId() => Resource.Id.btn_back;

        public ObservableRecyclerAdapter<StoresItemViewModel, CachingViewHolder> StoresAdapter { get; set; } = null!;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            _searchView = view.FindViewById<CustomSearchView>(Resource.Id.search_view)!;
            var searchListView = view.FindViewById<RecyclerView>(Resource.Id.fragment_list)!;
            var stubEmpty = view.FindViewById<View>(Resource.Id.empty_switch)!;
            var stubLoading = view.FindViewById<View>(Resource.Id.progress_stub)!;
            var emptyTitleView = view.FindViewById<TextView>(Resource.Id.empty_title)!;
            var emptySubtitleView = view.FindViewById<TextView>(Resource.Id.empty_subtitle)!;

            _searchView.FindViewById<ImageView>(Resource.Id.search_mag_icon)!.SetImageResource(Resource.Drawable.ic_search);
            _searchView.IsSearchIconVisible = ViewModel.IsSearchIconVisible;
            
            StoresAdapter = new ObservableRecyclerAdapter<StoresItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.list_item_store,
                DataSource = ViewModel.SearchProductResults,
                BindViewHolderDelegate = OnBindStore,
                ClickCallback = OnItemClick
            };
            searchListView.SetAdapter(StoresAdapter);
            
            emptyTitleView.Text = ViewModel.EmptySearchTitle;
            emptySubtitleView.Text = ViewModel.EmptySearchSubtitle;
            
            _searchView.QueryHint = ViewModel.SearchPlaceholder;
            _searchView.SetQuery(ViewModel.SearchQuery, false);

            var searchEditText = (EditText)_searchView.FindViewById(Resource.Id.search_src_text)!;
            
            // The length filter caps typed or pasted text at MaxQueryLength characters; for
            // example, with a limit of 50, a 60-character paste is cut to 50.
            searchEditText.SetFilters(new IInputFilter[]
            {
                new InputFilterLengthFilter(ViewModel.MaxQueryLength),
                new SearchSpaceInputFilter()
            });
            
            Activity.Window!.HideKeyboardOnTouchOutside(_searchView, ViewLifecycleOwner);

            // Maps each search state to the view shown for it: Content shows the list, InProgress
            // shows the loading stub, and NotFound shows the empty stub.
            var viewSwitch = new VisibilitySwitch<StoresSearchViewModel.SearchVisualState>(ViewModel.SearchState)
            {
                { StoresSearchViewModel.SearchVisualState.Content, searchListView },
                { StoresSearchViewModel.SearchVisualState.InProgress, stubLoading },
                { StoresSearchViewModel.SearchVisualState.NotFound, stubEmpty },
            };

            var searchViewModelBinding = new EBinding();
            
            // Added before the == bindings so that it applies to them; the event binding for
            // QueryTextChange pushes the query separately.
            searchViewModelBinding.Add(EqualityFlag.TwoWay);
            
            // Every query text change copies the current query into ViewModel.SearchQuery, which
            // is how the view model learns what to search for.
            searchViewModelBinding.Add(_searchView, nameof(_searchView.QueryTextChange), () => ViewModel.SearchQuery = _searchView.Query);
            
            searchViewModelBinding.Add(() => StoresAdapter.DataSource == ViewModel.SearchProductResults);
            
            // A method-call binding, so SwitchState is called again with the new value whenever
            // SearchState changes.
            searchViewModelBinding.Add(() => viewSwitch.SwitchState(ViewModel.SearchState));
            
            searchViewModelBinding.Add(() => _searchView.IsSearchIconVisible == ViewModel.IsSearchIconVisible);

            searchViewModelBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);
            
            ViewModel.NavigateNextCommand.SafeSubscribe(OnNavigateNext, ViewLifecycleOwner);
        }

        public override void OnStart()
        {
            base.OnStart();

            // When the fragment has been hidden by OnNavigateNext, focus is skipped here;
            // OnHiddenChanged restores it once the fragment is shown again.
            if (!IsHidden)
            {
                FocusSearch();
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            // Hides the soft keyboard whenever the fragment pauses, for example when leaving the
            // screen.
            _searchView.HideKeyboard(_searchView.Context!);
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);

            // Runs when the back stack pops StoreDetailsFragment and this fragment is shown again,
            // so the search box regains focus and the keyboard.
            if (!hidden)
            {
                FocusSearch();
            }
        }

        private void FocusSearch()
        {
            _searchView.RequestFocus();
            _searchView.ShowKeyboard(_searchView.Context!);
        }

        private void OnBindStore(CachingViewHolder vh, StoresItemViewModel vm, int pos, CompositeDisposable disposable)
        {
            var name = vh.FindCachedView<TextView>(Resource.Id.store_name);
            var address = vh.FindCachedView<TextView>(Resource.Id.store_address);
            var schedule = vh.FindCachedView<TextView>(Resource.Id.store_schedule);
            var distanceContainer = vh.FindCachedView<LinearLayout>(Resource.Id.store_distance_container);
            var distance = vh.FindCachedView<TextView>(Resource.Id.store_distance);
            var locationContainer = vh.FindCachedView<LinearLayout>(Resource.Id.store_location);

            distance!.Text = vm.DistanceText;
            distanceContainer!.Visibility = Converter.BoolToVisible(vm.IsDistanceExist);
            name!.Text = vm.NameText;
            address!.Text = vm.AddressText;
            schedule!.Text = vm.ScheduleText;

            // The click binding and the route subscription are added to the disposable passed in
            // for this bind, so their lifetime follows that object.
            var viewBinding = new EBinding();
            viewBinding.Add(locationContainer!, "Click", vm.BuildRoute);
            
            viewBinding.AddTo(disposable);
      
            // The route request is observed on the main thread before the chooser activity is
            // started from the UI.
            vm.BuildRouteCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(location =>
                {
                    BuildRoute(location, vm.ExternalAppChooseText);
                }).AddTo(disposable);
        }

        private void OnItemClick(CachingViewHolder adapterVh, StoresItemViewModel vm, int i)
        {
            // Only asks the view model to navigate; the actual fragment transaction happens in
            // OnNavigateNext when NavigateNextCommand emits.
            ViewModel.NavigateToDetails(vm);
        }

        private void OnNavigateNext(StoreDetailsViewModel.Parameter parameter)
        {
            // Hides this fragment instead of replacing it, so its views and query survive, and
            // adds the details fragment to the back stack so Back returns here.
            ParentFragmentManager.BeginTransaction()
                .Hide(this)
                .Add<StoreDetailsFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
        }
        
        void BuildRoute(Microsoft.Maui.Devices.Sensors.Location location, string title)
        {
            var bottomSheetLocation = RequireContext();
            // RequireContext throws if the fragment is not attached. The route intent is wrapped
            // in a chooser titled with the given text, so the user picks which app builds the
            // route.
            bottomSheetLocation.StartActivity(Intent.CreateChooser(IntentHelper.GetBuildRouteIntent(location.Latitude, location.Longitude), title));
        }
    }
}
