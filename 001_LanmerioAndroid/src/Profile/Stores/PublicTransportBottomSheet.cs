/*
 * Shows a bottom sheet with a single public-transport description text, using the same popup theme
 * as the store details popup. Its view model is built from the PublicTransportViewModel.Parameter
 * stored in the fragment's navigation arguments, and the text is read once when the view is
 * created.
 */
using System;
using System.Reactive.Linq;
using Lanmerio.Android.Base;
using Lanmerio.Common.Profile.Stores;

namespace Lanmerio.Android.Profile.Stores
{
    internal class PublicTransportBottomSheet : BaseBottomSheetDialogFragment<PublicTransportViewModel>
    {
        public PublicTransportBottomSheet(Func<PublicTransportViewModel.Parameter, PublicTransportViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<PublicTransportViewModel.Parameter>()))
        {
        }

        public override int Theme => Resource.Style.PopupStoreTheme;
        protected override int LayoutId => Resource.Layout.public_transport_bottom_sheet_layout;

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            view.FindViewById<global::Android.Widget.TextView>(Resource.Id.publicTransportDescription)!.Text = ViewModel.Description;
        }
    }
}
