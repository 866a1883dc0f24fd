/*
 * Shows a bottom-sheet popup with a store's name, address, schedule, distance and three buttons.
 * The view model is built from the fragment's navigation parameter and fills the labels once in
 * OnViewCreated. The more and route buttons call the view model, and the close button dismisses
 * the popup directly. The view model answers through two streams. One carries a store-details
 * parameter, which opens the full details screen in place of the parent fragment. The other
 * carries a location, which launches an app chooser for building a route.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.Profile.Stores;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Devices;
using EBind;

namespace Lanmerio.Android.Profile.Stores
{
    internal sealed class PopupStoreDetailsMini
        : BaseBottomSheetDialogFragment<StoreDetailsMiniViewModel>
    {
        /// <summary>
        /// The base receives a factory that reads this fragment's navigation parameter and hands it
        /// to newViewModel, so the popup must be opened with a StoreDetailsMiniViewModel.Parameter
        /// in its arguments.
        /// </summary>
        public PopupStoreDetailsMini(Func<StoreDetailsMiniViewModel.Parameter, StoreDetailsMiniViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<StoreDetailsMiniViewModel.Parameter>()))
        {
        }

        protected override int LayoutId => Resource.Layout.popup_store_details_mini;

        public override int Theme => Resource.Style.PopupStoreTheme;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var nameLabel = view.FindViewById<TextView>(Resource.Id.store_name)!;
            var addressLabel = view.FindViewById<TextView>(Resource.Id.store_address)!;
            var scheduleLabel = view.FindViewById<TextView>(Resource.Id.store_schedule)!;
            var distanceLabel = view.FindViewById<TextView>(Resource.Id.store_distance)!;
            var moreButton = view.FindViewById<Button>(Resource.Id.more_button)!;
            var routeButton = view.FindViewById<Button>(Resource.Id.route_button)!;
            var closeButton = view.FindViewById<Button>(Resource.Id.close_button)!;

            nameLabel.Text = ViewModel.NameText;
            addressLabel.Text = ViewModel.AddressText;
            scheduleLabel.Text = ViewModel.ScheduleText;
            scheduleLabel.SetVisibility(ViewModel.IsScheduleExist);
            distanceLabel.Text = ViewModel.DistanceText;
            distanceLabel.SetVisibility(ViewModel.IsDistanceExist);
            moreButton.Text = ViewModel.MoreButtonText;
            routeButton.Text = ViewModel.BuildRouteText;
            closeButton.Text = ViewModel.CloseButtonText;

            new EBinding
            {
                { moreButton, nameof(View.Click), ViewModel.OpenStoreDetails },
                { routeButton, nameof(View.Click), ViewModel.BuildRoute },
                { closeButton, nameof(View.Click), Dismiss },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            ViewModel.OnNavigateStoreDetails.SafeSubscribe(OnNavigateStoreDetails, ViewLifecycleOwner);
            ViewModel.BuildRouteCommand.SafeSubscribe(ProcessLocation, ViewLifecycleOwner);
        }

        private void OnNavigateStoreDetails(StoreDetailsViewModel.Parameter parameter)
        {
            var parentFragment = RequireParentFragment();
            // The details screen is added on the parent's own fragment manager, with the parent
            // hidden and the transaction on the back stack. Back then removes the details and
            // shows the parent again, and the popup itself is dismissed right after the commit.
            parentFragment.ParentFragmentManager.BeginTransaction()
                .Hide(parentFragment)
                .Add<StoreDetailsFragment>(parentFragment, args: parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
            Dismiss();
        }

        private void OnInstallApp(AppInstallHelper.ExternalApp externalApp)
        {
            RequireContext().StartActivity(new Intent(Intent.ActionView, externalApp.Uri));
        }

        private void BuildRoute(double latitude, double longitude)
        {
            var buildRouteIntent = IntentHelper.GetBuildRouteIntent(latitude, longitude);
            // Wrapping the intent in a chooser lets the user pick which app builds the route, with
            // ExternalAppChooseText as the chooser title.
            RequireContext().StartActivity(
                    Intent.CreateChooser(buildRouteIntent, ViewModel.ExternalAppChooseText));
        }
        private void ProcessLocation(Location location)
        {
            BuildRoute(location.Latitude, location.Longitude);
        }
    }
}
