/*
 * Shows a refreshable list of stream banners with loading and error states, and opens a stream
 * when the view model requests it. OnCreate subscribes to navigation and collection changes for
 * the fragment's whole lifetime. OnViewCreated finds the views, binds them to the view model and
 * builds the first adapter. When the item collection changes while a view exists, the list gets a
 * new adapter built from a fresh snapshot. View bindings are disposed with the view lifecycle,
 * while the OnCreate subscriptions carry over when the view is recreated.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Streams;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;
using Google.Android.Material.BottomNavigation;
using CSharpFunctionalExtensions;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.SwipeRefreshLayout.Widget;

namespace Lanmerio.Android.Streams
{
    class StreamListFragment : BaseToolbarFragment<StreamListViewModel>, SwipeRefreshLayout.IOnRefreshListener
    {
        /// <summary>
        /// Assigned in OnViewCreated, so SetupStreamList must not run before a view exists.
        /// </summary>
        private ListView _bannersList;
        protected override int LayoutId => Resource.Layout.Fragment_With_Toolbar_StreamList;
        protected override bool HasNavigationButton() => true;

        public StreamListFragment(Func<Fragment, StreamListViewModel> newViewModel) : base(
            newViewModel)
        {
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed in OnCreate rather than per view, so each subscription is made once per
            // fragment instance.
            ViewModel.NavigateToStreamCommand.SafeSubscribe(OpenStream, this);
            ViewModel.StreamItemViewModels.SafeSubscribeToCollectionChanged(x =>
            {
                // Changes arriving before OnViewCreated are skipped; OnViewCreated builds the list
                // itself from the current items.
                if (View != null)
                    SetupStreamList();
            }, this);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            var swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
            var loadingView = view.FindViewById(Resource.Id.loadingView);
            var errorView = view.FindViewById(Resource.Id.errorView);
            var errorTitle = errorView.FindViewById<TextView>(Resource.Id.tv_title);
            var errorMessage = errorView.FindViewById<TextView>(Resource.Id.tv_message);
            var retryButton = errorView.FindViewById<Button>(Resource.Id.bt_try_again);
            var showLoyaltyCardButton =
                errorView.RequireView<Button>(global::Android.Resource.Id.Button1);

            errorTitle.Text = ViewModel.ErrorTitle;
            errorMessage.Text = ViewModel.ErrorMessage;
            swipeRefreshLayout.SetColorSchemeResources(Resource.Color.BrandColor);
            swipeRefreshLayout.SetOnRefreshListener(this);
            _bannersList = view.FindViewById<ListView>(Resource.Id.banners_list);
            // The first adapter is built here because the collection-changed handler only reacts
            // to later changes.
            SetupStreamList();
            (Activity as AppCompatActivity)?.SetSupportActionBar(toolbar);

            ToolbarTitle = ViewModel.Title;

            // The switch keeps visible only the view registered for the current visual state.
            var viewSwitch = new VisibilitySwitch.VisibilitySwitch<StreamListViewModel.VisualState> (ViewModel.State);

            viewSwitch.Add(StreamListViewModel.VisualState.Success, _bannersList);
            viewSwitch.Add(StreamListViewModel.VisualState.Loading, loadingView);
            viewSwitch.Add(StreamListViewModel.VisualState.Error, errorView);

            // The first four entries tie view properties to view model values; the last two wire
            // button clicks to retry and to showing the loyalty card.
            var bindings = new EBind.EBinding
            {
                {() => viewSwitch.State == ViewModel.State},
                {() => swipeRefreshLayout.Refreshing == ViewModel.IsRefreshing},
                {() => errorTitle.Text == ViewModel.ErrorTitle},
                {() => errorMessage.Text == ViewModel.ErrorMessage},

                { retryButton, nameof(Button.Click), () => ViewModel.OnRefresh()},
                { showLoyaltyCardButton, nameof(Button.Click), () => Show<LoyaltyCardPdf417PortraitFragment>()},
            };

            // Bindings end when the view is destroyed, so a recreated view gets fresh ones.
            bindings.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void SetupStreamList()
        {
            // A new adapter takes a new snapshot of the items, which is how collection changes
            // reach the list.
            var adapter = new StreamsListViewAdapter(Context, ViewModel, ViewLifecycleOwner);
            _bannersList.Adapter = adapter;
            adapter.NotifyDataSetChanged();
        }

        private void OpenStream(StreamViewModel.Parameter parameter)
        {
            // Hiding instead of replacing keeps this fragment and its state; popping the back
            // stack shows the list again.
            ParentFragmentManager.BeginTransaction()                
                .Hide(this)
                .Add<StreamFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
        }   

        /// <summary>
        /// A swipe gesture triggers the same refresh as the error view's retry button.
        /// </summary>
        void SwipeRefreshLayout.IOnRefreshListener.OnRefresh()
        {
            ViewModel.OnRefresh();
        }
    }
}
