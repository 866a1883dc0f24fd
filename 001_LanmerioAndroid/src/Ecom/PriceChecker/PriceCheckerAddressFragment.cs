/*
 * Shows the price-checker address screen. It has an address field, a list of delivery stores that
 * the user picks like radio buttons, and progress and error panels, all driven by
 * PriceCheckerAddressViewModel. OnCreate subscribes to the view model's commands for the
 * fragment's lifetime. OnViewCreated finds the views, sets fixed texts, binds properties and
 * clicks through EBinding, and ties those subscriptions to the view lifecycle so they end with the
 * view. Tapping the address opens an AddressSuggestionFragment dialog whose target fragment is
 * this one.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Ecom.AddressStoreSelection;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract;
using Lanmerio.Common.Extensions;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Common.Ecom.PriceChecker;
using Google.Android.Material.TextField;

namespace Lanmerio.Android.Ecom.PriceChecker
{
    internal class PriceCheckerAddressFragment : BaseFragment<PriceCheckerAddressViewModel>
    {
        private readonly FragmentFactory _fragmentFactory;
        private View _deliveryLayout;
        private TextInputLayout _addressInputLayout;
        private ObservableRecyclerAdapter<StoreItemViewModel, CachingViewHolder> _deliveryStoreListAdapter;
        private View _noDelivery;
        private NestedScrollView _scrollView;

        /// <summary>
        /// The base class gets a factory that reads a PriceCheckerAddressViewModel.Parameter from
        /// the fragment's navigation arguments and passes it to newViewModel. The fragment's
        /// arguments must therefore hold that parameter before the view model is built.
        /// </summary>
        public PriceCheckerAddressFragment(Func<PriceCheckerAddressViewModel.Parameter, PriceCheckerAddressViewModel> newViewModel, FragmentFactory fragmentFactory) :
            base(fragment => newViewModel(fragment.RequireNavParam<PriceCheckerAddressViewModel.Parameter>()))
        {
            _fragmentFactory = fragmentFactory;
        }

        protected override int LayoutId => Resource.Layout.price_checker_address_fragment;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // These subscriptions use the fragment, not ViewLifecycleOwner, as owner, so they
            // outlive a destroyed and recreated view. OpenAddressSuggest only needs
            // ParentFragmentManager, not any view.
            ViewModel.OpenAddressSuggestorCommand.SafeSubscribe(OpenAddressSuggest, this);
            // While a view exists, each CloseCommand emission runs this handler and also the
            // back-stack pop subscribed in OnViewCreated.
            ViewModel.CloseCommand.SafeSubscribe(_ => ViewModel.OnBackPressed(), this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Sends the system back button to the view model. The callback is disposed when the
            // view is destroyed, so a recreated view does not add a second one.
            RequireActivity()
                .OnBackPressedDispatcher
                .AddCallback(this, () => ViewModel.OnBackPressed())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.scroll_view);
            var progress = view.FindViewById<View>(Resource.Id.progress);
            var error = view.FindViewById<View>(Resource.Id.error);
            var errorTitle = view.FindViewById<TextView>(Resource.Id.error_name);
            var errorMessage = view.FindViewById<TextView>(Resource.Id.error_message);
            var errorRetry = view.FindViewById<View>(Resource.Id.button_retry_selection);
            var errorRetryText = view.RequireView<Button>(Resource.Id.error_text);
            // The generic error panel's retry control stays hidden but keeps its space
            // (Invisible), while its text is removed from layout entirely (Gone).
            errorRetry.Visibility = ViewStates.Invisible;
            errorRetryText.Visibility = ViewStates.Gone;

            var title = view.FindViewById<TextView>(Resource.Id.title);
            var closeButton = view.FindViewById<AppCompatImageButton>(Resource.Id.close_button);
            var saveButton = view.FindViewById<TextView>(Resource.Id.save_button);

            _deliveryLayout = view.FindViewById(Resource.Id.delivery_stores_layout);
            var difPricesWarning = _deliveryLayout.FindViewById<SnackView>(Resource.Id.delivery_price_difference);
            _addressInputLayout = _deliveryLayout.FindViewById<TextInputLayout>(Resource.Id.edittext_delivery_address_layout);
            var addressInput = _deliveryLayout.FindViewById<TextInputEditText>(Resource.Id.edittext_delivery_address);
            var addressRegion = _deliveryLayout.FindViewById<TextView>(Resource.Id.txt_address_region);
            var recyclerViewDeliveryLegend = _deliveryLayout.FindViewById<View>(Resource.Id.recyclerview_delivery_legend);
            _noDelivery = _deliveryLayout.FindViewById<View>(Resource.Id.no_delivery_layout);
            var noDeliveryMessage = _noDelivery.FindViewById<TextView>(Resource.Id.delivery_no_stock_message);

            var deliveryError = _deliveryLayout.FindViewById(Resource.Id.delivery_error);
            var deliveryMessage = deliveryError.FindViewById<TextView>(Resource.Id.delivery_no_stock_message);
            var retryButton = deliveryError.FindViewById<TextView>(Resource.Id.retry_error_button);
            
            // These texts are assigned once from the view model and are not bound, so later
            // changes to these properties do not reach the screen.
            difPricesWarning.Text = ViewModel.DifPricesWarningText;
            deliveryMessage.Text = ViewModel.ErrorText;
            retryButton.Text = ViewModel.Retry;
            retryButton.Visibility = ViewStates.Visible;
            addressInput.Text = ViewModel.Address;
            // The end icon of the address field asks the view model to locate the region and
            // delivery address.
            _addressInputLayout.SetEndIconOnClickListener(new ViewOnClickListener(_ => ViewModel.OnLocateRegionAndDeliveryAddressClicked()));
            noDeliveryMessage.Text = ViewModel.NoDeliveryMessage;

            var deliveryStoreList = _deliveryLayout.FindViewById<RecyclerView>(Resource.Id.recyclerview_delivery_stores);
            // Each row is inflated from address_selection_item and filled by
            // OnBindPriceCheckerStore, which also receives a CompositeDisposable for that bind.
            _deliveryStoreListAdapter = new ObservableRecyclerAdapter<StoreItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.address_selection_item,
                BindViewHolderDelegate = OnBindPriceCheckerStore
            };
            deliveryStoreList.SetAdapter(_deliveryStoreListAdapter);
            deliveryStoreList.SetLayoutManager(new LinearLayoutManagerWrapperForSupportsPredictiveItemAnimations(Context, LinearLayoutManager.Vertical, false));

            // The EqualityFlag entries sit between groups of bindings. The store list, the save
            // button's Enabled state and the address text come after the flags, while the plain
            // text bindings come before them. The address text, already set above, is bound here
            // as well.
            new EBind.EBinding
            {
                {() => title.Text == ViewModel.SelectAddressText},
                {() => errorTitle.Text == ViewModel.ErrorTitle},
                {() => errorMessage.Text == ViewModel.ErrorMessage},
                EBind.EqualityFlag.Update,
                {() => _deliveryStoreListAdapter.DataSource == ViewModel.PriceCheckerStores},
                {() => saveButton.Enabled == ViewModel.SaveEnabled},
                EBind.EqualityFlag.Update | EBind.EqualityFlag.Ui,
                {() => addressInput.Text == ViewModel.Address},
                {closeButton, "Click", () => ViewModel.OnClose()},
                {retryButton, "Click", () => ViewModel.OnRetryDeliveryCheck()},
                {addressInput, "Click", ViewModel.OpenAddressSuggester},
                {saveButton, "Click", () => ViewModel.OnSaveClick()}
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
            
            // Tied to the view lifecycle, so the pop from ParentFragmentManager happens only while
            // the view exists.
            ViewModel.CloseCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStack(), ViewLifecycleOwner);

            // StartWith pushes the current State at once, so the panels are correct before the
            // first change. progress.Visibility is read before it is updated. For example,
            // Progress to Error finds progress Visible and scrolls to top. Progress to Progress
            // does not scroll. Error to Error finds progress hidden and does not scroll.
            ViewModel.OnPropertyChanges(x => x.State)
                .StartWith(ViewModel.State)
                .SafeSubscribe(state =>
                {
                    ViewStates previousState = progress.Visibility;
                    progress.Visibility = Converter.BoolToVisible(state == VisualState.Progress);
                    error.Visibility = Converter.BoolToVisible(state == VisualState.Error);
                    if (previousState == ViewStates.Visible && state != VisualState.Progress)
                    {
                        ScrollToTop();
                    }
                }, ViewLifecycleOwner);
        }

        private void OnBindPriceCheckerStore(CachingViewHolder holder, StoreItemViewModel model, int position, CompositeDisposable disposable)
        {
            // The row views come from the holder's view cache rather than a fresh search each
            // bind.
            var selectionButton = holder.FindCachedView<Google.Android.Material.RadioButton.MaterialRadioButton>(Resource.Id.addressItemSelect);
            var storeName = holder.FindCachedView<TextView>(Resource.Id.textview_address_store_name);
            var address = holder.FindCachedView<TextView>(Resource.Id.textview_address_address);
            var addressDistance = holder.FindCachedView<TextView>(Resource.Id.textview_address_interval);

            storeName.Text = model.Name;
            address.Text = model.Address;
            addressDistance.Text = model.DistanceFromUserLocation;

            // The radio button cannot be clicked, so taps reach the row's ItemView. Its checked
            // state comes only from model.Selected through the binding below.
            selectionButton.Clickable = false;

            // The click and checked bindings are added to the disposable given for this bind, so
            // they belong to this one row binding rather than to the fragment.
            new EBind.EBinding
            {
                {holder.ItemView, "Click", () => ViewModel.OnStoreSelected(model)},
                { () => selectionButton.Checked == model.Selected}
            }.AddTo(disposable);
        }

        private void ScrollToTop()
        {
            // Post defers the scroll until pending layout has run, so the jump to the top uses the
            // newly shown content. Fling(0) runs before ScrollTo(0, 0).
            _scrollView.Post(() =>
            {
                _scrollView.Fling(0);
                _scrollView.ScrollTo(0, 0);
            });
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The end icon listener holds a lambda that calls the view model, so it is detached
            // when the view goes. The cached layout references are then released.
            _addressInputLayout.SetEndIconOnClickListener(null);
            _deliveryLayout = null;
            _addressInputLayout = null;
        }

        private void OpenAddressSuggest(AddressSuggestionViewModel.Parameter parameter)
        {
            // The dialog is built by the injected factory, gets its arguments from the suggestion
            // parameter, and names this fragment as target with request code 0. It is shown in the
            // parent fragment manager without a tag.
            var fragment = _fragmentFactory.Instantiate<AddressSuggestionFragment>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.SetTargetFragment(this, 0);
            fragment.Show(ParentFragmentManager, null);
        }
    }
}
