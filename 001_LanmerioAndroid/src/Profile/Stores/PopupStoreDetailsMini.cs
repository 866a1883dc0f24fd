using System;
using System.Reactive.Linq;
using Android.Content;
using Android.Views;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.Profile.Stores;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Devices;

namespace Lanmerio.Android.Profile.Stores
{
    /// <summary>
    /// Bottom sheet with short store details; the view model is built from the navigation
    /// parameter, which must be present.
    /// </summary>
    internal sealed class PopupStoreDetailsMini
        : BaseBottomSheetDialogFragment<StoreDetailsMiniViewModel>
    {
        public PopupStoreDetailsMini(Func<StoreDetailsMiniViewModel.Parameter, StoreDetailsMiniViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<StoreDetailsMiniViewModel.Parameter>()))
        {
        }

        protected override int LayoutId => Resource.Layout.popup_store_details_mini;

        public override int Theme => Resource.Style.PopupStoreTheme;

        /// <summary>
        /// The details screen opens over the parent fragment in the parent's manager, and this
        /// sheet is dismissed so it does not stay over it.
        /// </summary>
        private void OnNavigateStoreDetails(StoreDetailsViewModel.Parameter parameter)
        {
            var parentFragment = RequireParentFragment();
            parentFragment.ParentFragmentManager.BeginTransaction()
                .Hide(parentFragment)
                .Add<StoreDetailsFragment>(parentFragment, args: parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
            Dismiss();
        }

        /// <summary>
        /// The external app's URI opens through the system; with no matching handler StartActivity
        /// throws.
        /// </summary>
        private void OnInstallApp(AppInstallHelper.ExternalApp externalApp)
        {
            RequireContext().StartActivity(new Intent(Intent.ActionView, externalApp.Uri));
        }

        private void BuildRoute(double latitude, double longitude)
        {
            // A chooser is always shown so the shopper picks which maps app builds the route.
            var buildRouteIntent = IntentHelper.GetBuildRouteIntent(latitude, longitude);
            RequireContext().StartActivity(
                    Intent.CreateChooser(buildRouteIntent, ViewModel.ExternalAppChooseText));
        }
        private void ProcessLocation(Location location)
        {
            BuildRoute(location.Latitude, location.Longitude);
        }
    }
}
