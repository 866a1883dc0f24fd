/*
 * Bottom sheet that checks a gift card. The user enters the card number and PIN, the check button
 * triggers the view-model's request, and the view-model's State decides what shows. InProgress
 * disables the check button and shows the progress bar. CardError shows the card error title and
 * message, and Error shows the general message plus the retry button when RetryButtonVisible
 * allows it. The expiry and balance rows appear once their texts are non-empty. The view-model
 * closes the sheet through CloseCommand, and the OK button dismisses directly.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Profile.GiftCards;
using EBind;
using Google.Android.Material.TextField;

namespace Lanmerio.Android.Profile.GiftCards;

/// <summary>
/// Checks a gift card: its number and PIN in, its expiry and balance out, or the error.
/// </summary>
internal class GiftCardBalanceFragment : BaseBottomSheetDialogFragment<GiftCardBalanceViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_gift_card_balance;

    public GiftCardBalanceFragment(Func<AndroidX.Fragment.App.Fragment, GiftCardBalanceViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Subscribed in OnCreate, so the close request is followed once per fragment instance
        // regardless of view recreation.
        ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var title = view.FindViewById<TextView>(Resource.Id.gift_card_balance_title);
        var numberLayout = view.FindViewById<TextInputLayout>(Resource.Id.gift_card_balance_number_layout);
        var number = view.FindViewById<TextInputEditText>(Resource.Id.gift_card_balance_number);
        var pinLayout = view.FindViewById<TextInputLayout>(Resource.Id.gift_card_balance_pin_layout);
        var pin = view.FindViewById<TextInputEditText>(Resource.Id.gift_card_balance_pin);
        var checkButton = view.FindViewById<Button>(Resource.Id.gift_card_balance_check_button);
        var progress = view.FindViewById<ProgressBar>(Resource.Id.gift_card_balance_progress);
        var expireTime = view.FindViewById<TextView>(Resource.Id.gift_card_balance_expire_time);
        var balance = view.FindViewById<TextView>(Resource.Id.gift_card_balance_balance);
        var errorTitle = view.FindViewById<TextView>(Resource.Id.gift_card_balance_error_title);
        var errorMessage = view.FindViewById<TextView>(Resource.Id.gift_card_balance_error_message);
        var retryButton = view.FindViewById<Button>(Resource.Id.gift_card_balance_retry_button);
        var okButton = view.FindViewById<Button>(Resource.Id.gift_card_balance_ok_button);

        // These labels are set once here, not bound, so later changes to these view-model texts do
        // not reach the screen.
        numberLayout.Hint = ViewModel.CardNumberPlaceholder;
        pinLayout.Hint = ViewModel.CardPINPlaceholder;
        checkButton.Text = ViewModel.CheckButtonText;
        retryButton.Text = ViewModel.RetryButtonText;
        okButton.Text = ViewModel.OkButtonText;

        // An empty error string is passed to the input layout as null, which clears that field's
        // error. One errorMessage view carries CardErrorMessage in CardError and ErrorMessage in
        // Error, and is hidden in other states. Retry never shows for CardError. CardBalanceTitle
        // "Balance" with CardBalanceText "1500" gives "Balance: 1500", and the row stays hidden
        // while the text is empty, so a bare title and colon never appear.
        new EBinding
        {
            () => title.Text == ViewModel.Title,
            () => number.Text == ViewModel.CardNumberText,
            () => numberLayout.Error == (string.IsNullOrEmpty(ViewModel.CardNumberError) ? null : ViewModel.CardNumberError),
            () => pin.Text == ViewModel.CardPINText,
            () => pinLayout.Error == (string.IsNullOrEmpty(ViewModel.CardPINError) ? null : ViewModel.CardPINError),
            () => checkButton.Enabled == (ViewModel.State != GiftCardBalanceViewModel.VisualState.InProgress),
            () => progress.Visibility == Converter.BoolToVisible(ViewModel.State == GiftCardBalanceViewModel.VisualState.InProgress),
            () => expireTime.Text == ViewModel.CardExpireTimeTitle + ": " + ViewModel.CardExpireTimeText,
            () => expireTime.Visibility == Converter.BoolToVisible(!string.IsNullOrEmpty(ViewModel.CardExpireTimeText)),
            () => balance.Text == ViewModel.CardBalanceTitle + ": " + ViewModel.CardBalanceText,
            () => balance.Visibility == Converter.BoolToVisible(!string.IsNullOrEmpty(ViewModel.CardBalanceText)),
            () => errorTitle.Text == ViewModel.CardErrorTitle,
            () => errorTitle.Visibility == Converter.BoolToVisible(ViewModel.State == GiftCardBalanceViewModel.VisualState.CardError),
            () => errorMessage.Text == (ViewModel.State == GiftCardBalanceViewModel.VisualState.CardError ? ViewModel.CardErrorMessage : ViewModel.ErrorMessage),
            () => errorMessage.Visibility == Converter.BoolToVisible(ViewModel.State == GiftCardBalanceViewModel.VisualState.CardError || ViewModel.State == GiftCardBalanceViewModel.VisualState.Error),
            () => retryButton.Visibility == Converter.BoolToVisible(ViewModel.State == GiftCardBalanceViewModel.VisualState.Error && ViewModel.RetryButtonVisible),
            { checkButton, nameof(View.Click), () => ViewModel.RequestCardCommand.Trigger() },
            { retryButton, nameof(View.Click), () => ViewModel.RetryCommand.Trigger() },
            { okButton, nameof(View.Click), Dismiss }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
}
