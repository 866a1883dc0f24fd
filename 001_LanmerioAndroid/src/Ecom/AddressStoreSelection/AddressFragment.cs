/*
 * A bottom-sheet dialog where the user picks how to receive an order (delivery, pickup or car
 * pickup) and edits the city, delivery address or chosen store, all through an AddressViewModel
 * built from the navigation parameter. The view model drives navigation with commands subscribed
 * in OnCreate. These open the city selector, address suggester and cart-change popup as further
 * dialogs. Each dialog targets this fragment, so its result arrives in one of the two OnResult
 * overloads and is passed on to the view model. OnViewCreated binds the widgets and the two store
 * lists to view-model properties, and OnDismiss tells the view model the sheet has closed.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Android.Content;
using Android.OS;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract;
using DryIoc;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.RadioButton;
using Google.Android.Material.TextField;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Android.Ecom.AddressStoreSelection
{
    internal class AddressFragment : BaseBottomSheetDialogFragment<AddressViewModel>,
        IFragmentResultReceiver<CitySelectorViewModel.Result>,
        IFragmentResultReceiver<AddressSuggestionViewModel.Result>
    {
        /// <summary>
        /// Builds the child dialogs opened from this sheet, so they get their own constructor
        /// dependencies.
        /// </summary>
        private readonly FragmentFactory _fragmentFactory;

        /// <summary>
        /// The base class receives a factory that creates the view model from the fragment's
        /// navigation parameter, so the Arguments must carry an AddressViewModel.Parameter before
        /// the view model is first used.
        /// </summary>
        public AddressFragment(Func<AddressViewModel.Parameter, AddressViewModel> newViewModel,
            FragmentFactory fragmentFactory) : base(f => newViewModel(f.RequireNavParam<AddressViewModel.Parameter>()))
        {
            _fragmentFactory = fragmentFactory;
            // The service comes from the container instead of the constructor, and the `as` cast
            // leaves the field null if the registered service is of another type; OnDismiss checks
            // for that null.
            _infoMessageService = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IInfoMessageService>() as
                DroidInfoMessageService;
        }

        public override int Theme => Resource.Style.BottomSheetModifiedDialogTheme;
        protected override int LayoutId => Resource.Layout.fragment_address;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Passing `this` as owner ties each subscription to the fragment's lifetime.
            // Subscribing in OnCreate rather than OnViewCreated means they are made once per
            // fragment instance, not once per view.
            ViewModel.OpenAddressSuggestorCommand.SafeSubscribe(OpenAddressSuggest, this);
            ViewModel.CloseCommand.SafeSubscribe(_ =>
            {
                // Dismissal runs asynchronously without being awaited, so the command handler
                // returns at once.
                this.DismissAsync().SafeFireAndForget();
            }, this);

            ViewModel.OpenCitySelectorCommand.SafeSubscribe(OpenCitySelector, this);
            ViewModel.OpenPopupChangeCartItemsCommand.SafeSubscribe(OpenChangeCartItemsPopup, this);
        }

        private void SetDeliverySubtypeButtonFrame(ConstraintLayout deliverySubtypeLayout, bool enabled)
        {
            deliverySubtypeLayout.SetBackgroundResource(enabled
                ? Resource.Drawable.bg_rounded_vivid_green_border_selectable
                : Resource.Drawable.bg_rounded_misty_pink_border_selectable);
        }

        public override void OnShow(IDialogInterface? dialog)
        {
            base.OnShow(dialog);
            SetBottomSheetHeight();

            void SetBottomSheetHeight()
            {
                // Sets the sheet to 85% of the screen height, for example 2000 px gives 1700 px.
                // The value is nullable because DisplayMetrics may be null, in which case the
                // height is left unchanged.
                var heightToSet = (int?)(Resources.DisplayMetrics?.HeightPixels * 0.85);
                var layoutParams = BottomSheet.LayoutParameters;
                if (layoutParams is not null && heightToSet is not null)
                {
                    layoutParams.Height = (int)heightToSet;
                }

                // The parameters are assigned back and a layout is requested so the new height
                // takes effect on a sheet that is already shown.
                BottomSheet.LayoutParameters = layoutParams;
                BottomSheet.RequestLayout();
            }
        }

        public override void OnDismiss(IDialogInterface? dialog)
        {
            base.OnDismiss(dialog);

            // Skipped when the resolved service was not a DroidInfoMessageService.
            if (_infoMessageService is not null)
            {
                _infoMessageService.TopFragmentView = _originalTopFragmentView;
                _infoMessageService.SnackbarTopMargin = _originalSnackbarTopMargin;
            }

            // Runs after the base dismissal so the view model learns of the close whichever way
            // the sheet was dismissed.
            ViewModel.OnClose();
        }

        private MaterialButton _deliveryButton;
        private MaterialButton _pickupButton;
        private MaterialButton _carPickupButton;
        private View _deliveryLayout;
        private View _pickupLayout;
        private View _carPickupLayout;
        private TextInputLayout _addressInputLayout;
        /// <summary>
        /// Both store-list adapters use the same cell layout and the same bind method. Only their
        /// data sources differ: pickup stores and car-pickup stores.
        /// </summary>
        private ObservableRecyclerAdapter<StoreItemViewModel, CachingViewHolder> _pickupStoreListAdapter;
        private ObservableRecyclerAdapter<StoreItemViewModel, CachingViewHolder> _carPickupStoreListAdapter;
        private NestedScrollView _scrollView;
        private readonly DroidInfoMessageService _infoMessageService;

        private int _originalSnackbarTopMargin;
        private ViewGroup _originalTopFragmentView;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _deliveryButton = view.FindViewById<MaterialButton>(Resource.Id.address_delivery_button);
            _pickupButton = view.FindViewById<MaterialButton>(Resource.Id.address_pickup_button);
            _carPickupButton = view.FindViewById<MaterialButton>(Resource.Id.address_car_pickup_button);
            _deliveryLayout = view.FindViewById(Resource.Id.address_delivery_layout);
            var pickupStoreList = view.FindViewById<RecyclerView>(Resource.Id.address_pickup_store_list);
            var carPickupStoreList = view.FindViewById<RecyclerView>(Resource.Id.address_car_pickup_store_list);
            // For the two pickup modes the "layout" is the RecyclerView itself, so switching mode
            // hides or shows the whole list.
            _pickupLayout = pickupStoreList;
            _carPickupLayout = carPickupStoreList;
            _addressInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.address_input_layout);
            _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.address_scroll_view);
            var cityText = view.FindViewById<TextView>(Resource.Id.address_city_text);
            var saveButton = view.FindViewById<Button>(Resource.Id.address_save_button);

            _pickupStoreListAdapter = new ObservableRecyclerAdapter<StoreItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_address_store,
                DataSource = ViewModel.PickUpStores,
                BindViewHolderDelegate = OnBindPickupStore
            };
            _carPickupStoreListAdapter = new ObservableRecyclerAdapter<StoreItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_address_store,
                DataSource = ViewModel.CarPickUpStores,
                BindViewHolderDelegate = OnBindPickupStore
            };
            pickupStoreList.SetLayoutManager(new LinearLayoutManager(Context));
            pickupStoreList.SetAdapter(_pickupStoreListAdapter);
            carPickupStoreList.SetLayoutManager(new LinearLayoutManager(Context));
            carPickupStoreList.SetAdapter(_carPickupStoreListAdapter);

            // The end icon of the address field asks the view model to locate the region and
            // delivery address. The listener is cleared again in OnDestroyView.
            _addressInputLayout.SetEndIconOnClickListener(new ViewOnClickListener(_ => ViewModel.OnLocateRegionAndDeliveryAddressClicked()));
            _addressInputLayout.Hint = ViewModel.StreetHouseText;
            _deliveryButton.Text = ViewModel.DeliveryText;
            _pickupButton.Text = ViewModel.PickupText;
            _carPickupButton.Text = ViewModel.CarPickupText;
            saveButton.Text = ViewModel.SaveButtonText;

            // The first entry re-runs OnChangeReceivingMethod whenever ChosenReceivingMethod
            // changes. The equality entries keep enabled states and texts in step with the view
            // model, and the triple entries map clicks to view-model actions. The delivery button
            // sets ChosenDeliveryMethod rather than a fixed value, because more than one method
            // can count as delivery (see IsDelivery). The whole binding is disposed with the view
            // lifecycle.
            new EBinding
            {
                () => OnChangeReceivingMethod(ViewModel.ChosenReceivingMethod),
                () => _deliveryButton.Enabled == ViewModel.DeliveryAvailable,
                () => _pickupButton.Enabled == ViewModel.PickupAvailable,
                () => _carPickupButton.Enabled == ViewModel.CarPickupAvailable,
                () => cityText.Text == ViewModel.SelectedCityName,
                () => _addressInputLayout.EditText.Text == ViewModel.Address,
                () => saveButton.Enabled == ViewModel.SaveEnabled,
                { _deliveryButton, nameof(View.Click), () => ViewModel.ChosenReceivingMethod = ViewModel.ChosenDeliveryMethod },
                { _pickupButton, nameof(View.Click), () => ViewModel.ChosenReceivingMethod = ReceivingMethod.PickUp },
                { _carPickupButton, nameof(View.Click), () => ViewModel.ChosenReceivingMethod = ReceivingMethod.CarPickUp },
                { cityText, nameof(View.Click), ViewModel.OpenCityOrRegionSelector },
                { _addressInputLayout.EditText, nameof(View.Click), ViewModel.OpenAddressSuggester },
                { saveButton, nameof(View.Click), ViewModel.OnSaveClick }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Called for each store cell as it is bound. Subscriptions go into the per-bind disposable
        /// so a recycled holder does not keep handlers from an earlier store.
        /// </summary>
        private void OnBindPickupStore(CachingViewHolder holder, StoreItemViewModel model, int position,
            CompositeDisposable disposable)
        {
            var selectionButton = holder.RequireCachedView<MaterialRadioButton>(Resource.Id.selection_button);
            var nameText = holder.RequireCachedView<TextView>(Resource.Id.name);
            var addressText = holder.RequireCachedView<TextView>(Resource.Id.address);
            var carPickupAvailableImage =
                holder.RequireCachedView<View>(Resource.Id.car_pickup_icon);
            var carPickupAvailableText =
                holder.RequireCachedView<TextView>(Resource.Id.car_pickup_text);
            var distanceText = holder.RequireCachedView<TextView>(Resource.Id.distance);

            nameText.Text = model.Name;
            addressText.Text = model.Address;
            carPickupAvailableText.Text = model.CarPickupText;
            carPickupAvailableImage.Visibility = Converter.BoolToVisible(model.CarPickupAvailable);

            if (model.DistanceFromUserLocation is not null)
            {
                distanceText.Text = model.DistanceFromUserLocation;
            }

            // The radio button cannot be clicked itself. Selection happens only through a tap on
            // the row, which calls OnStoreSelected, and the button's checked state just mirrors
            // model.Selected.
            selectionButton.Clickable = false;
            var eBinding = new EBinding();
            eBinding.Add(holder.ItemView, nameof(holder.ItemView.Click), () => { ViewModel.OnStoreSelected(model); });
            eBinding.Add(() => selectionButton.Checked == model.Selected);
            eBinding.AddTo(disposable);
        }

        /// <summary>
        /// Treats the three buttons as a tab group. For example, PickUp checks only the pickup
        /// button and shows only the pickup list, while any method for which IsDelivery() is true
        /// selects the delivery tab and address layout.
        /// </summary>
        private void OnChangeReceivingMethod(ReceivingMethod method)
        {
            _deliveryButton.ForceChecked(method.IsDelivery());
            _pickupButton.ForceChecked(method == ReceivingMethod.PickUp);
            _carPickupButton.ForceChecked(method == ReceivingMethod.CarPickUp);

            _deliveryLayout.Visibility = Converter.BoolToVisible(method.IsDelivery());
            _pickupLayout.Visibility = Converter.BoolToVisible(method == ReceivingMethod.PickUp);
            _carPickupLayout.Visibility = Converter.BoolToVisible(method == ReceivingMethod.CarPickUp);

            ScrollToTop();
        }

        private void ScrollToTop()
        {
            // Posting defers the scroll until after the pending layout pass from the visibility
            // changes. Fling(0) stops any running fling first so leftover momentum does not move
            // the view away from the top again.
            _scrollView.Post(() =>
            {
                _scrollView.Fling(0);
                _scrollView.ScrollTo(0, 0);
            });
        }

        /// <summary>
        /// The popup gets this sheet's CloseCommand so it can close this sheet as well. It is
        /// targeted at this fragment and shown from the parent manager, like the other child
        /// dialogs.
        /// </summary>
        private void OpenChangeCartItemsPopup(ChangeCartItemsPopupViewModel.Parameter parameter)
        {
            var popup = _fragmentFactory.Instantiate<ChangeCartItemsPopupFragment>();
            popup.CloseParentPopup = ViewModel.CloseCommand;
            popup.Arguments = parameter.ToNavBundle();
            popup.SetTargetFragment(this, 0);
            popup.Show(ParentFragmentManager, null);
        }

        private void OpenCitySelector(CitySelectorViewModel.Parameter parameter)
        {
    
                // The result comes back through OnResult(int, CitySelectorViewModel.Result).
                var cityFragment = _fragmentFactory.Instantiate<CitySelectionBottomSheet>();
                cityFragment.Arguments = parameter.ToNavBundle();
                cityFragment.SetTargetFragment(this, 0);
                cityFragment.Show(ParentFragmentManager, null);
            

        }

        /// <summary>
        /// The fragment can outlive its view, so view references are dropped here. The end-icon
        /// listener is cleared because it captures the view model.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _addressInputLayout?.SetEndIconOnClickListener(null);
            _deliveryLayout = null;
            _pickupLayout = null;
            _carPickupLayout = null;
            _deliveryButton = null;
            _pickupButton = null;
            _carPickupButton = null;
            _addressInputLayout = null;
        }

        public void OnResult(int requestCode, CitySelectorViewModel.Result value)
        {
            // `manual: true` passes the selection to the view model as one the user made, as
            // opposed to one set by the code.
            ViewModel.SetSelectedCityPosition(value.SelectedPosition, manual: true);
        }

        public void OnResult(int requestCode, AddressSuggestionViewModel.Result value)
        {
            // A result without a house address means nothing was chosen, and it leaves the view
            // model unchanged.
            if(value.SelectedHouseAddress is null) return;
            ViewModel.OnAddressSuggestionSelected(value.SelectedHouseAddress);
        }

        /// <summary>
        /// The chosen address returns through OnResult(int, AddressSuggestionViewModel.Result).
        /// </summary>
        private void OpenAddressSuggest(AddressSuggestionViewModel.Parameter parameter)
        {
            var fragment = _fragmentFactory.Instantiate<AddressSuggestionFragment>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.SetTargetFragment(this, 0);
            fragment.Show(ParentFragmentManager, null);
        }
    }
}
