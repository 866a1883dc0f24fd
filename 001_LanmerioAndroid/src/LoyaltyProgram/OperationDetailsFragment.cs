/*
 * Shows a bottom sheet with the details of one loyalty operation: its title, amount, time, the
 * points it earned and, when known, the store. The view model is built by passing the navigation
 * parameter stored in the fragment's arguments to the injected factory. Once the view exists, the
 * views are looked up, styled by operation type, filled with fixed values, and then bound. The
 * binding switches between the normal content and a connection error panel as the view model's
 * state changes.
 */
using System;
using AndroidX.Core.Content;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using EBind;
using Google.Android.Material.Card;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Lanmerio.Android.LoyaltyProgram;

internal sealed partial class OperationDetailsFragment(Func<OperationDetailsViewModel.Parameter, OperationDetailsViewModel> newViewModel)
    : BaseBottomSheetDialogFragment<OperationDetailsViewModel>(thisFragment => newViewModel(thisFragment.RequireNavParam<OperationDetailsViewModel.Parameter>()))
{
    private const float MapZoom = 15.5f;
    private const float MapAzimuth = 0.0f;
    private const float MapTilt = 0.0f;

    /// <summary>
    /// Assigned only in InitializeViews. Every later method dereferences these with !, so none may
    /// be read before OnViewCreated has run it.
    /// </summary>
    private TextView? _title;
    private View? _closeButton;
    private ImageView? _icon;
    private MaterialCardView? _descriptionBackground;
    private TextView? _operationValue;
    private ImageView? _operationValueIcon;
    private MaterialCardView? _purchasePoints;
    private TextView? _purchasePointsValue;
    private MaterialCardView? _purchaseEPoints;
    private TextView? _purchaseEPointsValue;
    private TextView? _time;
    private TextView? _storeName;
    private TextView? _storeAddress;
    private LinearLayout? _defaultView;
    private View? _errorView;
    private TextView? _errorText;
    private TextView? _errorTitle;
    private ImageView? _errorImage;
    private ImageView? _errorCloseButton;

    protected override int LayoutId => Resource.Layout.activity_operation_details;
    public override int Theme => Resource.Style.Lanmerio_BaseBottomSheetDialogFragmentTheme;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        // Must run first, because SetStyle, SetValues and DoBind all dereference the view fields
        // it assigns.
        InitializeViews();
        SetStyle();
        // Title, amount and time are written once here and are not bound, so later view-model
        // changes to them will not reach the screen.
        SetValues();
        DoBind();
    }

    /// <summary>
    /// The default view and the connection error view follow the state; the store block shows
    /// once the lookup in Start has filled it in. Both close buttons dismiss the sheet.
    /// </summary>
    private void DoBind()
    {
        // Called once, outside the binding, so the points cards show only the view model's values
        // at this moment.
        SetPurchasePointsValues();
        // The error panel reuses the operation title as its heading.
        _errorTitle!.Text = ViewModel.Title;
        // Link taps in the error text are routed to ViewModel.HandleLink. The result is disposed
        // with the view lifecycle, so it does not outlive the view.
        _errorText!
            .SetLinkedHtml(ViewModel.ConnectionErrorText, ViewModel.HandleLink)
            .AutoDisposeAllOnDestroy(ViewLifecycleOwner);

        // The binding is tied to ViewLifecycleOwner because the view fields it touches belong to
        // the current view. The two visibility lines are exact complements: State Error shows only
        // the error panel, and any other state shows only the default view.
        new EBinding()
            .Add(() => _errorImage!.FromUrlWithPlaceholder(ViewModel.ConnectionErrorImage, Resource.Drawable.image_placeholder))
            .Add(() => SetStoreInfo(ViewModel.HasStoreInfo))
            .Add(() => _defaultView!.Visibility == (ViewModel.State != VisualState.Error).ToVisibility())
            .Add(() => _errorView!.Visibility == (ViewModel.State == VisualState.Error).ToVisibility())
            .Add(_closeButton!, nameof(_closeButton.Click), Dismiss)
            .Add(_errorCloseButton!, nameof(_errorCloseButton.Click), Dismiss)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void InitializeViews()
    {
        // View is non-null here because this runs from OnViewCreated.
        _title = View!.FindViewById<TextView>(Resource.Id.title);
        _closeButton = View.FindViewById<View>(Resource.Id.close_button);
        _icon = View.FindViewById<ImageView>(Resource.Id.icon);
        _descriptionBackground = View.FindViewById<MaterialCardView>(Resource.Id.description_background);
        _operationValue = View.FindViewById<TextView>(Resource.Id.operation_value);
        _operationValueIcon = View.FindViewById<ImageView>(Resource.Id.operation_value_icon);
        _purchasePoints = View.FindViewById<MaterialCardView>(Resource.Id.purchase_points_layout);
        _purchasePointsValue = View.FindViewById<TextView>(Resource.Id.purchase_points_value);
        _purchaseEPoints = View.FindViewById<MaterialCardView>(Resource.Id.purchase_e_points_layout);
        _purchaseEPointsValue = View.FindViewById<TextView>(Resource.Id.purchase_e_points_value);
        _time = View.FindViewById<TextView>(Resource.Id.time);
        _storeName = View.FindViewById<TextView>(Resource.Id.store_name_text_view);
        _storeAddress = View.FindViewById<TextView>(Resource.Id.store_address_text_view);
        _defaultView = View.FindViewById<LinearLayout>(Resource.Id.default_view);
        _errorView = View.FindViewById<View>(Resource.Id.error_view);
        // The title and close_button ids also resolve from the root view into _title and
        // _closeButton. Searching inside _errorView returns the error panel's own copies instead.
        _errorTitle = _errorView!.FindViewById<TextView>(Resource.Id.title);
        _errorCloseButton = _errorView.FindViewById<ImageView>(Resource.Id.close_button);
        _errorText = _errorView.FindViewById<TextView>(Resource.Id.error_message);
        _errorImage = _errorView.FindViewById<ImageView>(Resource.Id.image);
    }

    private void SetStyle()
    {
        // When HasPointIcon is false, the icon's visibility is left as the layout defines it.
        if (ViewModel.HasPointIcon)
        {
            _operationValueIcon!.Visibility = ViewStates.Visible;
            // For example, Charity gets the outline icon. A purchase cheque gets the purple
            // outline icon when it carries e-points and the filled icon otherwise.
            var outlinePoints = ViewModel.OperationType is
                QualifiedLoyaltyOperationType.LoyaltyCardBanning or
                QualifiedLoyaltyOperationType.LoyaltyCardUnBanning or
                QualifiedLoyaltyOperationType.Charity or
                QualifiedLoyaltyOperationType.CertificateIssue or
                QualifiedLoyaltyOperationType.ChargeUpByCash;

            _operationValueIcon!.SetImageResource(outlinePoints
                ? Resource.Drawable.ic_result_outline
                : ViewModel.HasPurchaseEPoints
                    ? Resource.Drawable.ic_result_purple_outline
                    : Resource.Drawable.ic_result_fill);
        }

        // Runs after the icon choice above, so a case that sets the icon again (ChargeUpByCash)
        // has the last word.
        SetStyleByOperationType(ViewModel.OperationType);
    }

    private void SetStyleByOperationType(QualifiedLoyaltyOperationType operationType)
    {
        // Each case picks a card background colour and a header icon. CouponUsage, and any type
        // not listed, keep the layout's defaults.
        switch (operationType)
        {
            case QualifiedLoyaltyOperationType.OriginalPurchaseCheque:
            case QualifiedLoyaltyOperationType.CorrectedPurchaseCheque:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_color_blue_boarding));
                _icon!.SetImageResource(Resource.Drawable.ic_loyalty_banner_present_1);
                break;

            case QualifiedLoyaltyOperationType.Birthday:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_gray_100));
                _icon!.SetImageResource(Resource.Drawable.ic_loyalty_qr_promo);
                break;

            case QualifiedLoyaltyOperationType.CardPromotion:
                _descriptionBackground!.SetCardBackgroundColor(Context!.GetColor(Resource.Color.background_gray_100));
                _icon!.SetImageResource(Resource.Drawable.ic_loyalty_qr_promo);
                break;

            case QualifiedLoyaltyOperationType.CouponActivation:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_color_pink));
                _icon!.SetImageResource(Resource.Drawable.ic_banner_gift);
                break;

            case QualifiedLoyaltyOperationType.Custom:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_blue_10));
                _icon!.SetImageResource(Resource.Drawable.ic_banner_present_2);
                break;

            case QualifiedLoyaltyOperationType.Charity:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_green));
                _icon!.SetImageResource(Resource.Drawable.ic_smiling_face_with_hearth);
                break;

            case QualifiedLoyaltyOperationType.CertificateIssue:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_blue_20));
                _icon!.SetImageResource(Resource.Drawable.ic_ep_service_certificate);
                break;

            case QualifiedLoyaltyOperationType.AccrualByCertificate:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_green_10));
                _icon!.SetImageResource(Resource.Drawable.ic_fill_star);
                break;

            case QualifiedLoyaltyOperationType.LoyaltyCardBanning:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_blue_30));
                _icon!.SetImageResource(Resource.Drawable.ic_ep_service_card_user_block);
                break;

            case QualifiedLoyaltyOperationType.LoyaltyCardUnBanning:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_blue_30));
                _icon!.SetImageResource(Resource.Drawable.ic_ep_service_card_unblock);
                break;

            case QualifiedLoyaltyOperationType.ChargeUpByCash:
                _descriptionBackground!.SetCardBackgroundColor(ContextCompat.GetColor(Context!, Resource.Color.background_green_10));
                _icon!.SetImageResource(Resource.Drawable.ic_fill_star);
                // Set even when HasPointIcon is false. The icon only becomes visible through
                // SetStyle.
                _operationValueIcon!.SetImageResource(Resource.Drawable.ic_result_outline);
                break;

            case QualifiedLoyaltyOperationType.CouponUsage:
                break;
        }
    }

    private void SetValues()
    {
        _title!.Text = ViewModel.Title;
        _operationValue!.Text = ViewModel.Amount;
        _time!.Text = ViewModel.FormattedTime;
    }

    private void SetPurchasePointsValues()
    {
        // The cards are only ever made visible. A false flag leaves them as the layout defines
        // them.
        if (ViewModel.HasPurchasePoints)
        {
            _purchasePoints!.Visibility = ViewStates.Visible;
            _purchasePointsValue!.Text = ViewModel.PurchasePoints;
        }

        if (ViewModel.HasPurchaseEPoints)
        {
            _purchaseEPoints!.Visibility = ViewStates.Visible;
            _purchaseEPointsValue!.Text = ViewModel.PurchaseEPoints;
        }
    }

    private void SetStoreInfo(bool hasStoreInfo)
    {
        // A false value changes nothing, so once shown, the store block stays visible even if
        // HasStoreInfo later turns false.
        if (hasStoreInfo)
        {
            _storeName!.Text = ViewModel.StoreName;
            _storeAddress!.Text = ViewModel.StoreAddress;
            _storeName.Visibility = _storeAddress!.Visibility = ViewStates.Visible;
        }
    }
}
