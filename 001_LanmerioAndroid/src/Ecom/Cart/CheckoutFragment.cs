/*
 * The checkout screen binds the view model's texts, totals, state and payment methods to the
 * layout, forwards clicks to the view model, and opens other screens when the view model's
 * commands fire. Commands are subscribed once in OnCreate. View bindings are made in OnViewCreated
 * and disposed with the view, so they follow a recreated view. The delivery date dialog sends its
 * choice back through OnResult, which matches it by request code. Payment opens on top of this
 * screen, while success replaces it.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Controls.Accordion;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using EBind;

namespace Lanmerio.Android.Ecom.Cart;

/// <summary>
/// The order form before payment: how and when the order is received, the promo code, the total,
/// and the payment button; payment, success and the delivery dialogs open from its commands.
/// </summary>
internal class CheckoutFragment : BaseFragment<CheckoutViewModel>, IFragmentResultReceiver<SelectedDateTime>
{
    /// <summary>
    /// Given to the delivery date dialog as its target request code; OnResult acts only on results
    /// that carry it.
    /// </summary>
    private const int DeliveryDateTimeRequestCode = 1;

    protected override int LayoutId => Resource.Layout.fragment_checkout;

    /// <summary>
    /// The view model is built from the navigation parameter stored in the fragment's arguments, so
    /// the fragment expects to be opened with one.
    /// </summary>
    public CheckoutFragment(Func<CheckoutViewModel.Parameter, CheckoutViewModel> newViewModel)
        : base(fragment => newViewModel(fragment.RequireNavParam<CheckoutViewModel.Parameter>())) { }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // The subscriptions are made here rather than in OnViewCreated, so each command has one
        // subscription however often the view is recreated. Both pop commands go to PopBack.
        ViewModel.GoToPaymentCommand.SafeSubscribe(OpenPayment, this);
        ViewModel.SuccessfulPaymentCommand.SafeSubscribe(OpenSuccess, this);
        ViewModel.SelectDeliveryCommand.SafeSubscribe(OpenDeliveryDateTime, this);
        ViewModel.OpenDeliveryInfoCommand.SafeSubscribe(OpenDeliveryInfo, this);
        ViewModel.OpenPointsInformerCommand.SafeSubscribe(OpenPointsInformer, this);
        ViewModel.OpenInfoPageCommand.SafeSubscribe(OpenInfoPage, this);
        ViewModel.PopBackCommand.SafeSubscribe(PopBack, this);
        ViewModel.PopToRootCommand.SafeSubscribe(PopBack, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var backButton = view.FindViewById<ImageView>(Resource.Id.checkout_back_button);
        var title = view.FindViewById<TextView>(Resource.Id.checkout_title);
        var deliveryHeader = view.FindViewById<TextView>(Resource.Id.checkout_delivery_header);
        var deliveryInfo = view.FindViewById<TextView>(Resource.Id.checkout_delivery_info);
        var dateHeader = view.FindViewById<TextView>(Resource.Id.checkout_date_header);
        var selectDeliveryButton = view.FindViewById<Button>(Resource.Id.checkout_select_delivery_button);
        var promocode = view.FindViewById<PromocodeViewActivated>(Resource.Id.checkout_promocode);
        var totalHeader = view.FindViewById<TextView>(Resource.Id.checkout_total_header);
        var totalItemsCount = view.FindViewById<TextView>(Resource.Id.checkout_total_items_count);
        var totalItemsPriceText = view.FindViewById<TextView>(Resource.Id.checkout_total_items_price_text);
        var totalItemsPrice = view.FindViewById<TextView>(Resource.Id.checkout_total_items_price);
        var totalDiscountTitle = view.FindViewById<TextView>(Resource.Id.checkout_total_discount_title);
        var totalDiscount = view.FindViewById<TextView>(Resource.Id.checkout_total_discount);
        var totalOrderPriceText = view.FindViewById<TextView>(Resource.Id.checkout_total_order_price_text);
        var totalOrderPrice = view.FindViewById<TextView>(Resource.Id.checkout_total_order_price);
        var deliveryPriceText = view.FindViewById<TextView>(Resource.Id.checkout_delivery_price_text);
        var deliveryPrice = view.FindViewById<TextView>(Resource.Id.checkout_delivery_price);
        var totalPriceText = view.FindViewById<TextView>(Resource.Id.checkout_total_price_text);
        var totalPrice = view.FindViewById<TextView>(Resource.Id.checkout_total_price);
        var progress = view.FindViewById<ProgressBar>(Resource.Id.checkout_progress);
        var errorTitle = view.FindViewById<TextView>(Resource.Id.checkout_error_title);
        var errorButton = view.FindViewById<Button>(Resource.Id.checkout_error_button);
        var paymentButton = view.FindViewById<Button>(Resource.Id.checkout_payment_button);
        var pointsDisabled = view.FindViewById<PointsViewDisabled>(Resource.Id.checkout_points_disabled);
        var pointsActivated = view.FindViewById<PointsViewActivated>(Resource.Id.checkout_points_activated);
        var paymentHeader = view.FindViewById<TextView>(Resource.Id.checkout_payment_header);
        var paymentMethods = view.FindViewById<RecyclerView>(Resource.Id.checkout_payment_methods);
        var paymentError = view.FindViewById<TextView>(Resource.Id.checkout_payment_error);

        // The promo code and points views get the same view model and the view lifecycle owner for
        // their own bindings.
        promocode.Setup(ViewModel, ViewLifecycleOwner);
        pointsDisabled.Setup(ViewModel, ViewLifecycleOwner);
        pointsActivated.Setup(ViewModel, ViewLifecycleOwner);
        paymentMethods.SetLayoutManager(new LinearLayoutManager(Context));
        // Each row uses item_payment_method and is bound by OnBindPaymentMethod; the rows come
        // from the view model's PaymentMethodItemViewModels.
        paymentMethods.SetAdapter(new ObservableRecyclerAdapter<PaymentMethodItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.item_payment_method,
            DataSource = ViewModel.PaymentMethodItemViewModels,
            BindViewHolderDelegate = OnBindPaymentMethod
        });

        // State picks which parts show: the payment button is enabled only in Default, the
        // progress bar shows only in InProgress, and the error title and retry button show only in
        // Error. The two points views show only for Inactive and Active, so any other points state
        // shows neither. The discount title and amount share HasDiscount. All these bindings are
        // disposed when the view is destroyed.
        new EBinding
        {
            () => title.Text == ViewModel.Title,
            () => deliveryHeader.Text == ViewModel.DeliveryHeaderText,
            () => deliveryInfo.Text == ViewModel.DeliveryInfoText,
            () => dateHeader.Text == ViewModel.DateHeaderText,
            () => selectDeliveryButton.Text == ViewModel.SelectedDeliveryDate,
            () => totalHeader.Text == ViewModel.TotalHeaderText,
            () => totalItemsCount.Text == ViewModel.TotalItemsCountText,
            () => totalItemsPriceText.Text == ViewModel.TotalItemsPriceText,
            () => totalItemsPrice.Text == ViewModel.TotalItemsPrice,
            () => totalDiscountTitle.Text == ViewModel.TotalDiscountTitle,
            () => totalDiscount.Text == ViewModel.TotalDiscount,
            () => totalDiscountTitle.Visibility == Converter.BoolToVisible(ViewModel.HasDiscount),
            () => totalDiscount.Visibility == Converter.BoolToVisible(ViewModel.HasDiscount),
            () => totalOrderPriceText.Text == ViewModel.TotalOrderPriceText,
            () => totalOrderPrice.Text == ViewModel.TotalOrderPrice,
            () => deliveryPriceText.Text == ViewModel.PriceText,
            () => deliveryPrice.Text == ViewModel.DeliveryPrice,
            () => totalPriceText.Text == ViewModel.TotalPriceText,
            () => totalPrice.Text == ViewModel.TotalPrice,
            () => pointsDisabled.Visibility == Converter.BoolToVisible(ViewModel.PointsPaymentState == AccordionElementState.Inactive),
            () => pointsActivated.Visibility == Converter.BoolToVisible(ViewModel.PointsPaymentState == AccordionElementState.Active),
            () => paymentHeader.Text == ViewModel.PaymentHeaderText,
            () => paymentError.Text == ViewModel.PaymentMethodError,
            () => paymentButton.Text == ViewModel.PaymentButtonText,
            () => paymentButton.Enabled == (ViewModel.State == CheckoutViewModel.VisualState.Default),
            () => progress.Visibility == Converter.BoolToVisible(ViewModel.State == CheckoutViewModel.VisualState.InProgress),
            () => errorTitle.Text == ViewModel.ErrorTitle,
            () => errorTitle.Visibility == Converter.BoolToVisible(ViewModel.State == CheckoutViewModel.VisualState.Error),
            () => errorButton.Text == ViewModel.ErrorButtonTitle,
            () => errorButton.Visibility == Converter.BoolToVisible(ViewModel.State == CheckoutViewModel.VisualState.Error),
            { backButton, nameof(View.Click), ViewModel.OnBackPressed },
            { deliveryInfo, nameof(View.Click), ViewModel.OnDeliveryInfoClicked },
            { selectDeliveryButton, nameof(View.Click), ViewModel.OnSelectDeliveryClicked },
            { errorButton, nameof(View.Click), ViewModel.Retry },
            { paymentButton, nameof(View.Click), ViewModel.OnPaymentClicked }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Runs for each bound row. Its bindings join the given disposable, so they end with that
    /// disposable rather than with the fragment's view. Checked follows item.IsSelected, and a
    /// click only reports the choice to the view model.
    /// </summary>
    private void OnBindPaymentMethod(CachingViewHolder holder, PaymentMethodItemViewModel item, int position, CompositeDisposable disposable)
    {
        var button = holder.FindCachedView<RadioButton>(Resource.Id.payment_method_button);
        new EBinding
        {
            () => button.Text == item.Name,
            () => button.Checked == item.IsSelected,
            () => button.Enabled == item.IsActive,
            { button, nameof(View.Click), () => ViewModel.OnPaymentMethodSelected(item) }
        }.AddTo(disposable);
    }

    /// <summary>
    /// Results with another request code, or with a null value, are ignored.
    /// </summary>
    public void OnResult(int requestCode, SelectedDateTime value)
    {
        if (requestCode == DeliveryDateTimeRequestCode && value != null)
            ViewModel.OnDateTimeSelected(value);
    }

    /// <summary>
    /// The payment page is added over this fragment, which is hidden rather than replaced. The step
    /// goes on the back stack, so popping it shows checkout again with its view and state intact.
    /// </summary>
    private void OpenPayment(CheckoutWebViewModel.Parameter parameter) =>
        ParentFragmentManager.BeginTransaction()
            .AddToBackStack(null)
            .Hide(this)
            .Add<CheckoutWebViewFragment>(this, parameter.ToNavBundle())
            .Commit();

    /// <summary>
    /// Replace without AddToBackStack: this fragment is removed, and popping the back stack does
    /// not reverse this step.
    /// </summary>
    private void OpenSuccess(CheckoutSuccessViewModel.Parameter parameter) =>
        ParentFragmentManager.BeginTransaction()
            .Replace<CheckoutSuccessFragment>(this, parameter.ToNavBundle())
            .Commit();

    private void OpenDeliveryDateTime(DeliveryDateTimeViewModel.Parameter parameter)
    {
        // The target fragment and request code are set before Show, and the dialog is shown in the
        // parent's manager; OnResult accepts its result only with this code.
        var dialog = ParentFragmentManager.FragmentFactory.Instantiate<DeliveryDateTimeDialog>();
        dialog.Arguments = parameter.ToNavBundle();
        dialog.SetTargetFragment(this, DeliveryDateTimeRequestCode);
        dialog.Show(ParentFragmentManager, null);
    }

    private void OpenDeliveryInfo(DeliveryWeightViewModel.Parameter parameter)
    {
        var dialog = ParentFragmentManager.FragmentFactory.Instantiate<DeliveryWeightFragment>();
        dialog.Arguments = parameter.ToNavBundle();
        // Shown in the child fragment manager, so this dialog belongs to this fragment, unlike the
        // delivery date dialog.
        dialog.Show(ChildFragmentManager, null);
    }

    private void OpenPointsInformer(CheckoutPointsPaymentInformerViewModel.Parameter parameter)
    {
        var dialog = ParentFragmentManager.FragmentFactory.Instantiate<CheckoutPointsPaymentInformerFragment>();
        dialog.Arguments = parameter.ToNavBundle();
        // Also shown as a child of this fragment.
        dialog.Show(ChildFragmentManager, null);
    }

    private void OpenInfoPage(InfoPageViewModel.Parameter parameter)
    {
        // The info page sheet goes to the activity's fragment manager, above this fragment's own
        // hierarchy.
        var fragmentManager = RequireActivity().SupportFragmentManager;
        var bottomSheet = fragmentManager.FragmentFactory.Instantiate<BottomSheetInfoPageFragmentContainer>();
        bottomSheet.Arguments = parameter.ToNavBundle();
        bottomSheet.Show(fragmentManager, null);
    }

    /// <summary>
    /// Pops the top entry of the parent's back stack; the Unit value carries nothing.
    /// </summary>
    private void PopBack(Unit unit) => ParentFragmentManager.PopBackStack();
}
