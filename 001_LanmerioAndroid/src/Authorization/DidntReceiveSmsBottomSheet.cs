/*
 * Shows a bottom sheet for users whose SMS did not arrive. The view model is built from the
 * fragment's navigation parameter, and its texts and phone number fill the views. A phone mask is
 * applied to the phone field. The close button triggers the dismiss command, which closes the
 * sheet. The call-support button triggers a command that opens the feedback activity.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.DynamicFeedback;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Google.Android.Material.TextField;
using InputMask;

namespace Lanmerio.Android.Authorization;

class DidntReceiveSmsBottomSheet : BaseBottomSheetDialogFragment<DidntReceiveSmsViewModel>
{
    protected override int LayoutId => Resource.Layout.BottomSheet_DidntReceiveSms;

    public override int Theme => Resource.Style.Lanmerio_NeoBottomSheetFull;

    /// <summary>
    /// The base class gets a factory that reads this fragment's navigation parameter, so the view
    /// model is built from the arguments the sheet was opened with.
    /// </summary>
    public DidntReceiveSmsBottomSheet(Func<DidntReceiveSmsViewModel.Parameter, DidntReceiveSmsViewModel> newViewModel) 
        : base(thisFragment => newViewModel(thisFragment.NavParam<DidntReceiveSmsViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The fragment itself owns this subscription, made in OnCreate, unlike the call-support
        // subscription, which is tied to the view lifecycle.
        ViewModel.DismissCommand
                 .SafeSubscribe(_ => Dismiss(), this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleTextView = view.FindViewById<TextView>(Resource.Id.DSTitle)!;
        var closeButton = view.FindViewById<ImageView>(Resource.Id.closeButton)!;
        var checkYourPhoneHintTextView = view.FindViewById<TextView>(Resource.Id.checkYourPhoneHintTextView)!;
        var textInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.phoneNumberTextInput)!;
        var textInputEditText = view.FindViewById<TextInputEditText>(Resource.Id.phoneNumberTextInputEditText)!;
        var supportHintTextView = view.FindViewById<TextView>(Resource.Id.supportHintTextView)!;
        var callSupportButton = view.FindViewById<Button>(Resource.Id.callSupportButton)!;

        // The mask is installed before the phone number is assigned below, so that assignment
        // passes through the mask listener.
        MaskedTextChangedListener.Companion.InstallOn(textInputEditText, ViewModel.PhoneMask, null);

        titleTextView.Text = ViewModel.Title;
        checkYourPhoneHintTextView.Text = ViewModel.CheckYourPhoneHint;
        textInputLayout.Hint = ViewModel.PhoneNumberHint;
        textInputEditText.Text = ViewModel.PhoneNumber;
        supportHintTextView.Text = ViewModel.SupportHint;
        callSupportButton.Text = ViewModel.ButtonTitle;

        // Clicks fire the command triggers, and the binding is disposed when the view is
        // destroyed.
        new EBind.EBinding()
            .Add(closeButton, nameof(closeButton.Click), ViewModel.DismissCommand.Trigger)
            .Add(callSupportButton, nameof(callSupportButton.Click), ViewModel.CallSupportCommand.Trigger)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // The subscription is tied to the view lifecycle, so each recreated view subscribes again
        // and the old subscription ends with its view.
        ViewModel.CallSupportCommand
                 .SafeSubscribe(_ => GoToFeedback(), ViewLifecycleOwner);
    }

    /// <summary>
    /// The explicit intent carries no extras.
    /// </summary>
    void GoToFeedback()
    {
        var intent = new Intent(Context, typeof(FeedbackActivity));
        StartActivity(intent);
    }
}
