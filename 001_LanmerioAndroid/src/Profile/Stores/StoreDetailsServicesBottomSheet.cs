/*
 * Shows a store's services as a list inside a bottom sheet dialog. The constructor hands the base
 * class a factory, so the view model is built from the navigation parameter attached to this
 * fragment. OnViewCreated sets the title and close button and feeds ViewModel.Services to the list
 * adapter, and OnBindService draws each row. The title binding and the close click handler are
 * released when the view lifecycle owner is destroyed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores;
using Google.Android.Material.Button;

namespace Lanmerio.Android.Profile.Stores
{
    internal sealed class StoreDetailsServicesBottomSheet : BaseBottomSheetDialogFragment<StoreDetailsServicesViewModel>
    {
        /// <summary>
        /// The base class receives a factory rather than a ready view model, so the parameter can
        /// be read from the fragment itself through RequireNavParam; the fragment must therefore be
        /// created with that parameter attached.
        /// </summary>
        public StoreDetailsServicesBottomSheet(Func<StoreDetailsServicesViewModel.Parameter, StoreDetailsServicesViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<StoreDetailsServicesViewModel.Parameter>()))
        {
        }
        
        protected override int LayoutId => Resource.Layout.store_details_services_bottom_sheet;
        
        public override int Theme => Resource.Style.AppDialogTheme;

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleLabel = view.FindViewById<TextView>(Resource.Id.storeServicesTitle)!;
            var closeButton = view.FindViewById<Button>(Resource.Id.storeServicesCloseButton)!;
            var servicesList = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.storeServicesRecyclerView)!;

            // The close text is set once here, while the title goes through the binding below and
            // follows later changes to TitleText.
            closeButton.Text = ViewModel.CloseButtonText;
            servicesList.SetAdapter(new ObservableRecyclerAdapter<StoreDetailsServicesItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.store_details_services_bottom_sheet_item,
                DataSource = ViewModel.Services,
                BindViewHolderDelegate = OnBindService
            });

            new EBind.EBinding
            {
                () => titleLabel.Text == ViewModel.TitleText,
                { closeButton, nameof(global::Android.Views.View.Click), Dismiss },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void OnBindService(CachingViewHolder vh, StoreDetailsServicesItemViewModel vm, int pos, CompositeDisposable disposable)
        {
            var nameTextView = vh.FindCachedView<TextView>(Resource.Id.storeServiceNameTextView);
            var iconImageView = vh.FindCachedView<ImageView>(Resource.Id.storeServiceIconImageView);
            
            nameTextView.Text = vm.NameText;
            
            // Recycled rows can hold an earlier item's icon state, so both branches set
            // Visibility. A null or empty IconPath uses Gone, which removes the icon from the
            // row's layout instead of leaving a blank gap.
            if(!string.IsNullOrEmpty(vm.IconPath) )
            {
                iconImageView.FromUrl(vm.IconPath, false);
                iconImageView.Visibility = global::Android.Views.ViewStates.Visible;
            }
            else
            {
                iconImageView.Visibility = global::Android.Views.ViewStates.Gone;
            }
            
            // Only the row whose position equals Count - 1 gets this margin. For example, with 5
            // services that is position 4, whose bottom space view gets a 14 dp top margin below
            // the last entry.
            if (pos == ViewModel.Services.Count - 1)
            {
                var bottomSpaceView = vh.FindCachedView<global::Android.Views.View>(Resource.Id.storeServicesBottomSpaceView); 
                // The cast requires the space view's parent to supply margin layout parameters;
                // any other type throws here.
                var newLayoutParams = (global::Android.Views.ViewGroup.MarginLayoutParams) bottomSpaceView.LayoutParameters;
                newLayoutParams.SetMargins(0, Converter.DpToPx(14), 0,0);
                bottomSpaceView.LayoutParameters = newLayoutParams;
            }
        }
    }
}
