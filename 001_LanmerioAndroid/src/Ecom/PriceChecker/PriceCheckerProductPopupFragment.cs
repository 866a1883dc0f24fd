/*
 * Shows a bottom sheet with one scanned product's price, old price, discount, cashback and sale
 * texts. The view model is built from a navigation parameter read from the fragment's Arguments.
 * Most texts are assigned once when the view is created; only the unit label is bound. The host
 * supplies OnClose and ShowProductDetails. OnClose runs from the close button, before opening full
 * details, and again from OnStop, so it can fire more than once per closing.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.DynamicFeedback;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using EBind;

namespace Lanmerio.Android.Ecom.PriceChecker;

internal class PriceCheckerProductPopupFragment : BaseBottomSheetDialogFragment<PriceCheckerProductViewModel>
{
    /// <summary>
    /// Equals the class name, the same string the host passes as the tag through nameof.
    /// </summary>
    public const string Tag = nameof(PriceCheckerProductPopupFragment);

    protected override int LayoutId => Resource.Layout.price_checker_popup_fragment;
    public override int Theme => Resource.Style.MyTransparentBottomSheetDialogTheme;

    /// <summary>
    /// Set by the host before Show; it is always called with ?., so leaving it null is tolerated.
    /// </summary>
    public Action OnClose { get; set; }
    /// <summary>
    /// Called without a null check in SetProduct, so it must be set before "more" can be tapped.
    /// </summary>
    public Action<ProductDetailsViewModel.Parameter> ShowProductDetails { get; set; }

    /// <summary>
    /// The base factory reads the parameter from Arguments, so Arguments must be set before the
    /// view model is created.
    /// </summary>
    public PriceCheckerProductPopupFragment(Func<PriceCheckerProductViewModel.Parameter, PriceCheckerProductViewModel> newViewModel) : base(fragment => newViewModel(fragment.RequireNavParam<PriceCheckerProductViewModel.Parameter>()))
    {
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleView = view.FindViewById<TextView>(Resource.Id.title_view);
        var closeView = view.FindViewById<ImageView>(Resource.Id.close_button);
        var discountLayout = view.FindViewById<ConstraintLayout>(Resource.Id.discount_layout);
        var cashbackLayout = view.FindViewById<ConstraintLayout>(Resource.Id.cashback_layout);
        var discountValueTextView = view.FindViewById<TextView>(Resource.Id.discount_value_text_view);
        var cashbackValueTextView = view.FindViewById<TextView>(Resource.Id.cashback_value_text_view);
        var priceOldView = view.FindViewById<TextView>(Resource.Id.price_old_text_view);
        var priceView = view.FindViewById<TextView>(Resource.Id.price_text_view);
        var saleUntilTextView = view.FindViewById<TextView>(Resource.Id.sale_until_text_view);
        var discountCardTextView = view.RequireView<TextView>(Resource.Id.discount_card_text_view);
        var unitTypeLabel = view.RequireView<TextView>(Resource.Id.unit_type_label);
        var moreButton = view.FindViewById<Button>(Resource.Id.more_button);
        var feedbackButton = view.FindViewById<TextView>(Resource.Id.feedback_button);
        // These are one-time assignments; later view-model changes reach only unitTypeLabel.
        titleView.Text = ViewModel.Title;
        discountLayout.Visibility = Converter.BoolToVisible(ViewModel.HasDiscount);
        cashbackLayout.Visibility = Converter.BoolToVisible(ViewModel.HasCashback);
        discountCardTextView.Visibility = Converter.BoolToVisible(ViewModel.IsDiscountCardText);
        discountValueTextView.Text = ViewModel.DiscountValue;
        cashbackValueTextView.Text = ViewModel.CashbackAmount;
        // The old price uses the same flag as the discount layout, so it appears only for
        // discounted products.
        priceOldView.Visibility = Converter.BoolToVisible(ViewModel.HasDiscount);
        priceView.Text = ViewModel.Price;
        priceOldView.Text = ViewModel.OldPrice;
        saleUntilTextView.Text = ViewModel.SaleUntilText;
        moreButton.Text = ViewModel.MoreButtonText;
        feedbackButton.Text = ViewModel.FeedbackButtonTitle;
        var mainBinding = new EBinding
        {
            () => unitTypeLabel.Text == ViewModel.UnitTypeText,
            { closeView, "Click", () =>
                {
                    // The callback runs before Dismiss, and OnStop calls it once more during
                    // dismissal.
                    OnClose?.Invoke();
                    this.Dismiss();
                }
            },
            { moreButton, "Click", () =>
                {
                    SetProduct(ViewModel.Product);
                }
            },
            { feedbackButton, "Click", () =>
                {
                    var intent = new Intent(Context, typeof(FeedbackActivity));
                    intent.PutExtra("ForCase", 1);
                    StartActivity(intent);
                }
            },
        };
        mainBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// OnStop also runs when the app goes to the background, so OnClose may fire without the sheet
    /// being closed.
    /// </summary>
    public override void OnStop()
    {
        base.OnStop();
        
        OnClose?.Invoke();
    }

    /// <summary>
    /// Closes this sheet, then asks the host to open full product details with the PriceChecker
    /// case.
    /// </summary>
    private void SetProduct(global::Lanmerio.Common.Ecom.ProducModels.Product product)
    {
        OnClose?.Invoke();
        Dismiss();
        ShowProductDetails.Invoke(new ProductDetailsViewModel.Parameter(product, ProductDetailsViewModel.ForCase.PriceChecker));
    }
}
