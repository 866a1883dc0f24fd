/*
 * Shows a bottom sheet confirming that loyalty points were sent to a phone number. It fills the
 * labels from the view model, bolds the number inside the operation title and picks an icon for
 * the point type. Taps on the close icon or the continue button, and any dismissal of the sheet,
 * call the view model's OnCloseButtonSelected. When the view model's CloseCommand emits, the
 * fragment dismisses itself and returns ResultCanceled.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;
using Android.Text;
using Android.Text.Style;
using Google.Android.Material.Button;
using System.Reactive;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer;

internal class LoyaltyPointsSentToNumberFragment : BaseBottomSheetDialogFragment<LoyaltyPointsSentToNumberViewModel>
{
    public LoyaltyPointsSentToNumberFragment(Func<LoyaltyPointsSentToNumberNavigationParameter, LoyaltyPointsSentToNumberViewModel> newViewModel)
        : base(thisFragment => newViewModel(thisFragment.RequireNavParam<LoyaltyPointsSentToNumberNavigationParameter>()))
    { }

    protected override int LayoutId => Resource.Layout.fragment_success_sent_to_number;

    public override int Theme => Resource.Style.Base_Theme_AppCompat_DarkActionBar_ActionModeStyle;

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleLabel = view.FindViewById<TextView>(Resource.Id.title);
        var closeIcon = view.FindViewById<ImageView>(Resource.Id.close);
        var operationTitle = view.FindViewById<TextView>(Resource.Id.operationTitle);
        // In this sheet the layout's description view holds the current balance text.
        var currentBalance = view.FindViewById<TextView>(Resource.Id.description);
        var continueButton = view.FindViewById<MaterialButton>(Resource.Id.continue_);
        var pointTypeIcon = view.FindViewById<ImageView>(Resource.Id.pointTypeIcon);

        titleLabel.Text = ViewModel.TitleLabel;
        currentBalance.Text = ViewModel.CurrentBalanceLabel;
        continueButton.Text = ViewModel.ContinueButtonText;

        // OperationTitle must contain PhoneNumber, and only its first occurrence is found. For the
        // title "Sent 50 points to +123" and the number "+123", start is 18 and end is 22. If the
        // number is absent, IndexOf gives -1 and the span would start at a negative index.
        var start = ViewModel.OperationTitle.IndexOf(ViewModel.PhoneNumber);
        var end = start + ViewModel.PhoneNumber.Length;

        var spannable = new SpannableStringBuilder(ViewModel.OperationTitle);
        // ExclusiveExclusive keeps text inserted at either edge of the number out of the bold
        // span.
        spannable.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), start, end, SpanTypes.ExclusiveExclusive);

        operationTitle.TextFormatted = spannable;
        // Only BalancePoints gets the balance icon, and every other point type shows the e-points
        // icon.
        pointTypeIcon.SetImageResource(ViewModel.PointType == LoyaltyPointType.BalancePoints ? Resource.Drawable.ic_list_item_balance_points : Resource.Drawable.ic_list_item_e_points);

        var binding = new EBind.EBinding();
        binding.Add(continueButton, nameof(continueButton.Click), new Action(ViewModel.OnCloseButtonSelected));
        binding.Add(closeIcon, nameof(closeIcon.Click), new Action(ViewModel.OnCloseButtonSelected));
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);

        ViewModel.CloseCommand.SafeSubscribe(OnClose, ViewLifecycleOwner);
    }

    public override void OnDismiss(IDialogInterface dialog)
    {
        ViewModel.OnCloseButtonSelected();
    }

    private void OnClose(Unit _)
    {
        Dismiss();
        this.ReturnResult(global::Android.App.Activity.ResultCanceled);
    }
}
