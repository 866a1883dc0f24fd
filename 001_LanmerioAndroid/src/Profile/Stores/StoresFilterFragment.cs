/*
 * Runs the stores filter bottom sheet, where the user picks a region, a store type and services.
 * Labels are filled once from the view model, and clicks are forwarded to its commands. The view
 * model's observables then update the screen on the main thread. A store type chosen through
 * SetStoreType comes back through OnStoreTypeChanged to SetStoreTypeButtonChecked. Service chips
 * are redrawn by UpdateView, both on click and when an item's OnChecked emits. Region and service
 * pickers open as separate sheets that use view models supplied by this view model's navigate
 * commands. All bindings and subscriptions are tied to the view lifecycle owner.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.Stores;
using Lanmerio.Common.Profile.Stores.Models;
using EBind;
using Google.Android.Material.Button;

namespace Lanmerio.Android.Profile.Stores
{
    internal sealed class StoresFilterFragment : ScrollableBottomSheet<StoresFilterViewModel>
    {
        /// <summary>
        /// Kept as fields because SetStoreTypeButtonChecked runs later from a subscription; they
        /// are assigned in OnViewCreated before ConfigureReactive subscribes.
        /// </summary>
        private MaterialButton _supermarketButton;
        private MaterialButton _gipermarketButton;
        
        private TextView _regionChoice;

        private ObservableRecyclerAdapter<StoresFilterServicesItemViewModel, CachingViewHolder> _storesAdapter;
        
        public StoresFilterFragment(Func<global::AndroidX.Fragment.App.Fragment, StoresFilterViewModel> newViewModel)
            : base(newViewModel)
        {
        }

        public override int Theme => Resource.Style.MaterialTheme;
        protected override int LayoutId => Resource.Layout.store_filters_bottom_sheet;
        
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleLabel = view.FindViewById<TextView>(Resource.Id.title)!;
            var regionHintLabel = view.FindViewById<TextView>(Resource.Id.region_hint)!;
            var typeLabel = view.FindViewById<TextView>(Resource.Id.type_label)!;
            var servicesLabel = view.FindViewById<TextView>(Resource.Id.services_label)!;
            var allServicesButton = view.FindViewById<TextView>(Resource.Id.all_services_button)!;
            var applyButton = view.FindViewById<MaterialButton>(Resource.Id.apply_button)!;
            var clearButton = view.FindViewById<Button>(Resource.Id.clear_button)!;
            _regionChoice = view.FindViewById<TextView>(Resource.Id.region_choice)!;
            _supermarketButton = view.FindViewById<MaterialButton>(Resource.Id.supermarket_button)!;
            _gipermarketButton = view.FindViewById<MaterialButton>(Resource.Id.gipermarket_button)!;

            titleLabel.Text = ViewModel.TitleLabel;
            regionHintLabel.Text = ViewModel.RegionHint;
            typeLabel.Text = ViewModel.TypeLabel;
            _supermarketButton.Text = ViewModel.SupermarketButtonLabel;
            _gipermarketButton.Text = ViewModel.GipermarketButtonLabel;
            servicesLabel.Text = ViewModel.ServicesLabel;
            allServicesButton.Text = ViewModel.AllServicesText;
            applyButton.Text = ViewModel.ApplyButtonText;
            clearButton.Text = ViewModel.ClearButtonText;

            // The order matters: both calls need the fields assigned above, and both run before
            // RestoreFilter so that any values it pushes reach the adapter and the subscribers.
            ConfigureServiceAdapter(view);
            ConfigureReactive();

            // The two expression bindings keep the region text and the apply button's enabled
            // state in step with the view model. The remaining entries turn each click into a view
            // model call.
            new EBinding
            {
                () => _regionChoice.Text == ViewModel.RegionChoiseText,
                () => applyButton.Enabled == ViewModel.IsApplyEnabled,
                { _regionChoice, nameof(View.Click), ViewModel.NavigateToRegions },
                { _supermarketButton, nameof(View.Click), () => ViewModel.SetStoreType(StoreType.Supermarket) },
                { _gipermarketButton, nameof(View.Click), () => ViewModel.SetStoreType(StoreType.Gipermarket) },
                { allServicesButton, nameof(View.Click), ViewModel.NavigateToServices },
                { applyButton, nameof(View.Click), ViewModel.ApplyFilterThenDissmiss },
                { clearButton, nameof(View.Click), ViewModel.ClearFilter },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Runs last, once every binding and subscription exists, so the restored region, type
            // and services are drawn.
            ViewModel.RestoreFilter();
        }

        private void ConfigureServiceAdapter(View view)
        {
            var recyclerView = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.storeServicesList);

            // A custom layout manager with horizontal orientation is used, so service chips are
            // laid out in a horizontal row instead of a vertical list.
            var layoutManager = new CustomFlexibleLayoutManager(Context, AndroidX.RecyclerView.Widget.RecyclerView.Horizontal, false);
            
            _storesAdapter = new ObservableRecyclerAdapter<StoresFilterServicesItemViewModel, CachingViewHolder>
            { 
                CellLayoutId = Resource.Layout.store_filter_service_item,
                DataSource = ViewModel.Services,
                BindViewHolderDelegate = OnBindService
            };
            
            recyclerView.SetLayoutManager(layoutManager);
            recyclerView.SetAdapter(_storesAdapter);
        }

        private void OnBindService(CachingViewHolder vh, StoresFilterServicesItemViewModel vm, int pos, CompositeDisposable disposable)
        {
            var nameTextView = vh.FindCachedView<TextView>(Resource.Id.nameTextView);
            var backgroundView = vh.FindCachedView(Resource.Id.background);
            
            nameTextView.Text = vm.Name;

            // This row's binding and subscription go into the row's disposable, so they end
            // together with the rest of the row's state.
            var b = new EBinding();
            // SetService runs first, so UpdateView reads vm.Selected after the view model has
            // updated it.
            b.Add(vh.ItemView, "Click", () =>
            {
                ViewModel.SetService(vm);
                UpdateView(vm.Selected, backgroundView, nameTextView);
            });
            
            b.Add(EqualityFlag.RereadValueAfterSet);
            // Draws the chip from the item's current Selected value, so a rebound row does not
            // keep the previous item's colours.
            b.Add(() => UpdateView(vm.Selected, backgroundView, nameTextView));
            b.AddTo(disposable);

            // Selection changes raised outside this click handler arrive here. ObserveOn moves
            // them to the main thread before any view is touched.
            vm.OnChecked
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(selected =>
                {
                    UpdateView(selected, backgroundView, nameTextView);
                })
                .AddTo(disposable);
        }

        private void ConfigureReactive()
        {
            ViewModel.OnStoreTypeChanged
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(SetStoreTypeButtonChecked)
                .AutoDispose(ViewLifecycleOwner);
            
            ViewModel.NavigateRegionCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnRegionsClick)
                .AutoDispose(ViewLifecycleOwner);
            
            ViewModel.NavigateServicesCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnServicesClick)
                .AutoDispose(ViewLifecycleOwner);
            
            ViewModel.OnDissmiss
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(_ => Dismiss())
                .AutoDispose(ViewLifecycleOwner);
        }

        /// <summary>
        /// Each known type sets both buttons, so exactly one or none ends up checked. For example,
        /// Gipermarket unchecks the supermarket button and checks the other. A value not listed
        /// here leaves the buttons unchanged.
        /// </summary>
        private void SetStoreTypeButtonChecked(StoreType type)
        {
            switch (type)
            {
                case StoreType.Supermarket:
                    _supermarketButton.ForceChecked(true);
                    _gipermarketButton.ForceChecked(false);
                    break;
                
                case StoreType.Gipermarket:
                    _supermarketButton.ForceChecked(false);
                    _gipermarketButton.ForceChecked(true);
                    break;
                
                case StoreType.None:
                    _supermarketButton.ForceChecked(false);
                    _gipermarketButton.ForceChecked(false);
                    break;
            }
        }
        
        /// <summary>
        /// The factory ignores the fragment it receives and returns the view model supplied by
        /// NavigateRegionCommand. SetTargetFragment with request code 0 links the new sheet back to
        /// this fragment before it is shown in the parent fragment manager.
        /// </summary>
        private void OnRegionsClick(StoresFilterRegionsViewModel regionsViewModel)
        {
            var regionBottomSheet = new RegionsBottomSheet(_ => regionsViewModel);
            regionBottomSheet.SetTargetFragment(this, 0);
            regionBottomSheet.Show(ParentFragmentManager, null);
        }
        
        /// <summary>
        /// Follows the same pattern as OnRegionsClick, using the view model supplied by
        /// NavigateServicesCommand.
        /// </summary>
        private void OnServicesClick(StoresFilterServicesViewModel vm)
        {
            var servicesBottomSheet = new StoresFilterServicesBottomSheet(_ => vm);
            servicesBottomSheet.SetTargetFragment(this, 0);
            servicesBottomSheet.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// Returns early while the fragment has no Context, for example when an OnChecked value
        /// arrives after the view is gone. Otherwise a selected chip gets the selected shape and
        /// colorPrimary text, and an unselected chip gets the unselected shape and button_color
        /// text.
        /// </summary>
        private void UpdateView(bool isSelected, View root, params TextView[] textViews)
        {
            if (Context is null) return;

            var backgroundDrawable = isSelected
                ? Resource.Drawable.shape_filter_service_selected
                : Resource.Drawable.shape_filter_service_unselected;
            root.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Context, backgroundDrawable);
                
            var colorResource = isSelected
                ? Resource.Color.colorPrimary
                : Resource.Color.button_color;
            var textColor = AndroidX.Core.Content.ContextCompat.GetColor(Context, colorResource);
            // GetColor returns a packed ARGB integer, which is wrapped in Color for SetTextColor.
            Color resultColor = new Color(textColor);

            foreach (var textView in textViews)
            {
                textView.SetTextColor(resultColor);
            }
        }
    }
}
