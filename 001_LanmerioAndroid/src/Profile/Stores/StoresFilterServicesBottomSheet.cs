/*
 * Lists the services as checkboxes in a dialog, where ticked services are applied to the stores
 * filter. A click on a checkbox reports its new state and the item's Id through SetServiceId. A
 * binding keeps each checkbox in step with the item's Selected flag. The close and apply buttons
 * call the view model, and the sheet dismisses itself only when OnDissmiss emits.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.CheckBox;

namespace Lanmerio.Android.Profile.Stores
{
    internal sealed class StoresFilterServicesBottomSheet : BaseBottomSheetDialogFragment<StoresFilterServicesViewModel>
    {
        public StoresFilterServicesBottomSheet(Func<AndroidX.Fragment.App.Fragment, StoresFilterServicesViewModel> newViewModel)
            : base(newViewModel)
        {
        }
        
        public override int Theme => Resource.Style.AppDialogTheme;
        protected override int LayoutId => Resource.Layout.store_filter_services;

        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            var closeButton = view.FindViewById<global::Android.Views.View>(Resource.Id.closeButton);
            var applyButton = view.FindViewById<MaterialButton>(Resource.Id.applyButton);
            var recyclerView = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.servicesRecyclerView);
            
            var servicesAdapter = new ObservableRecyclerAdapter<StoresFilterServicesItemViewModel, CachingViewHolder>
            { 
                CellLayoutId = Resource.Layout.store_filter_service_item_check,
                DataSource = ViewModel.Services,
                BindViewHolderDelegate = OnBindService
            };

            recyclerView.SetAdapter(servicesAdapter);

            var b = new EBinding();
            b.Add(EqualityFlag.RereadValueAfterSet);
            b.Add(closeButton, "Click", ViewModel.Close);
            b.Add(applyButton, "Click", ViewModel.ApplyFilter);
            // The apply button is enabled only while IsApplyEnabled is true, and it follows later
            // changes to that value.
            b.Add(() => applyButton.Enabled == ViewModel.IsApplyEnabled);
            b.AutoDisposeOnDestroy(ViewLifecycleOwner);
            
            // Dismissal is left to the view model: Close and ApplyFilter lead here through
            // OnDissmiss. The subscription is tied to the view lifecycle owner.
            ViewModel.OnDissmiss
                .SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
        }

        private void OnBindService(CachingViewHolder vh, StoresFilterServicesItemViewModel vm, int pos, CompositeDisposable disposable)
        {
            // The cast requires the root of the item layout to be a MaterialCheckBox; any other
            // root throws here.
            var element = (MaterialCheckBox)vh.ItemView;
            element.Text = vm.Name;

            var b = new EBinding();
            b.Add(EqualityFlag.RereadValueAfterSet);
            b.Add(element, "Click", () =>
            {
                // An Android checkbox toggles itself before its click listeners run, so Checked
                // already holds the new state here.
                ViewModel.SetServiceId(element.Checked, vm.Id);
            });
            
            // Sets the checkbox from vm.Selected, so a recycled checkbox shows its current item's
            // state and not the previous one's.
            b.Add(() => element.Checked == vm.Selected);
            b.AddTo(disposable);
        }
    }
}
