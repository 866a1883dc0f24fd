/*
 * Screen for sending loyalty points or stamps to another member by phone number. One EBind binding
 * carries the amount, balance, tab state, errors and button state from the view model, and it
 * routes taps to view model methods. The phone field has an input mask whose callback passes the
 * digits and a completion flag to the view model. The same callback swaps the field's end button
 * between contacts, clear and checkmark. Contacts come from a ContactsFragment opened after a
 * READ_CONTACTS check. A success dialog, whose result closes the whole flow, or an error sheet
 * shows the outcome.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using Lanmerio.Common.LoyaltyProgram.Enums;
using System.Reactive.Disposables;
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Abstract;
using Lanmerio.Android.Base.Widgets;
using Lanmerio.Android.LoyaltyProgram.PointsTransfer.Contacts;
using System.Threading.Tasks;
using Lanmerio.Android.Common.UiUtils;
using AsyncAwaitBestPractices;
using Microsoft.Maui.ApplicationModel;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer
{
    internal class LoyaltyPointsTransferToNumberFragment : BaseToolbarFragment<LoyaltyPointsTransferToNumberViewModel>,
        IFragmentResultReceiver<int>,
        IFragmentResultReceiver<string>
    {
        /// <summary>
        /// This request code goes to the success dialog. OnResult(int, int) closes the flow for any
        /// int result it gets.
        /// </summary>
        private const int FinalDialogRequestCode = 19101;

        /// <summary>
        /// Used to build the contacts, success and error dialogs, whose own constructors take
        /// factory delegates.
        /// </summary>
        private readonly FragmentFactory _fragmentFactory;
        private OutlinedTextInput _phoneInputLayout;
        private EditText _phoneInput;
        private ViewOnClickListener contactsEndIconClickListener;
        private ViewGroup _pointsTab;
        private ViewGroup _stampsTab;

        /// <summary>
        /// The view model is built from the LoyaltyPointsTransferNavigationParameter read from this
        /// fragment's arguments, so whoever opens this screen must supply it.
        /// </summary>
        public LoyaltyPointsTransferToNumberFragment(
            Func<LoyaltyPointsTransferNavigationParameter, LoyaltyPointsTransferToNumberViewModel> newViewModel,
            FragmentFactory fragmentFactory
            ) : base(thisFragment => newViewModel(thisFragment.RequireNavParam<LoyaltyPointsTransferNavigationParameter>()))
        {
            _fragmentFactory = fragmentFactory;
        }

        protected override int LayoutId => Resource.Layout.fragment_loyalty_points_transfer_to_phone;

        protected override bool HasNavigationButton() => true;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _pointsTab = view.FindViewById<ViewGroup>(Resource.Id.points_tab)!;
            _stampsTab = view.FindViewById<ViewGroup>(Resource.Id.stamps_tab)!;
            var pointsTabTitle = view.FindViewById<TextView>(Resource.Id.points_tab_title)!;
            var stampsTabTitle = view.FindViewById<TextView>(Resource.Id.stamps_tab_title)!;
            var balanceLabel = view.FindViewById<TextView>(Resource.Id.balance)!;
            var enterPhoneLabel = view.FindViewById<TextView>(Resource.Id.enter_phone_label)!;
            var enterAmountLabel = view.FindViewById<TextView>(Resource.Id.enter_amount_label)!;
            var amountInput = view.FindViewById<OutlinedTextInput>(Resource.Id.amount_input)!;
            var transferButton = view.FindViewById<Button>(Resource.Id.transfer_button)!;
            _phoneInputLayout = view.FindViewById<OutlinedTextInput>(Resource.Id.phone_input)!;
            // The mask listener, the clear button and the contact result all act on this inner
            // EditText, not on the outlined layout around it.
            _phoneInput = _phoneInputLayout.EditText;

            ToolbarTitle = ViewModel.ScreenTitle;
            pointsTabTitle.Text = ViewModel.PointsTitle;
            stampsTabTitle.Text = ViewModel.StampsTitle;
            enterPhoneLabel.Text = ViewModel.EnterPhoneLabel;
            _phoneInputLayout.Hint = ViewModel.PhoneNumberHint;
            transferButton.Text = ViewModel.TransferButtonText;

            // The mask listener reports every edit to OnPhoneChanged with the completion flag, the
            // unmasked digits and the displayed text.
            InputMask.MaskedTextChangedListener.Companion.InstallOn(_phoneInput, ViewModel.PhoneMask,
                new InputMask.ValueListener(OnPhoneChanged));

            // DisposableDelegate removes the handler when the view lifecycle ends, so a rebuilt
            // view does not leave handlers on the old widgets.
            _phoneInputLayout.ButtonTapped += new DisposableDelegate<Action<OutlinedTextInput.ButtonStyle>>(
                    PhoneInputButtonTapped, h => _phoneInputLayout.ButtonTapped -= h)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
            amountInput.ButtonTapped += new DisposableDelegate<Action<OutlinedTextInput.ButtonStyle>>(
                    AmountInputButtonTapped, h => amountInput.ButtonTapped -= h)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // One binding object holds all the view-model-driven state and click routes. Disposing
            // it with the view lifecycle removes every route at once.
            new EBinding
            {
                () => amountInput.EditText.Text == ViewModel.PointsAmount,
                EqualityFlag.OneWay,
                () => UpdateLoyaltyTabs(ViewModel.PointsType),
                () => balanceLabel.Text == (ViewModel.PointsType == LoyaltyPointType.Points
                    ? ViewModel.PointsBalanceIntString + "," + ViewModel.PointsBalanceFractionString
                    : ViewModel.StampsBalanceString),
                () => enterAmountLabel.Text == ViewModel.EnterPointsLabel,
                () => amountInput.Hint == ViewModel.PointsHint,
                () => amountInput.SetError(ViewModel.AmountErrorText, !ViewModel.IsAmountValid),
                () => _phoneInputLayout.SetError(ViewModel.PhoneNumberNotFoundLabel, ViewModel.IsPhoneNumberInvalid),
                () => transferButton.Enabled == ViewModel.IsTransferButtonEnabled,
                { _pointsTab, nameof(View.Click), ViewModel.PointsTabTapped },
                { _stampsTab, nameof(View.Click), ViewModel.StampsTabTapped },
                { _phoneInput, nameof(View.Click), ViewModel.PhoneFieldClicked },
                { amountInput.EditText, nameof(View.Click), ViewModel.PointsFieldClicked },
                { transferButton, nameof(View.Click), ViewModel.OnTransferButtonSelected },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Writing into the masked EditText makes the mask listener reformat the number and
            // call OnPhoneChanged, just as typing would.
            ViewModel.UpdatePhoneCommand.SafeSubscribe(phone => _phoneInput.Text = phone, ViewLifecycleOwner);
            ViewModel.NavigateToTransferSuccess.SafeSubscribe(OnNavigateToTransferSuccess, ViewLifecycleOwner);
            ViewModel.NavigateToTransferFailure.SafeSubscribe(OnNavigateToTransferFailure, ViewLifecycleOwner);
        }

        /// <summary>
        /// Only the clear button counts here. It clears the amount in the view model, not on the
        /// widget.
        /// </summary>
        private void AmountInputButtonTapped(OutlinedTextInput.ButtonStyle style)
        {
            if (style == OutlinedTextInput.ButtonStyle.Clear)
            {
                ViewModel.PointsAmount = "";
            }
        }

        /// <summary>
        /// A clear tap empties the field and brings the contacts icon back after the delay. A
        /// contacts tap starts the permission check. A checkmark tap does nothing.
        /// </summary>
        private void PhoneInputButtonTapped(OutlinedTextInput.ButtonStyle style)
        {
            if (style == OutlinedTextInput.ButtonStyle.Clear)
            {
                _phoneInputLayout.Clear();
                SetPhoneInputEmptyState().SafeFireAndForget();
                return;
            }

            if (style == OutlinedTextInput.ButtonStyle.Contacts)
            {
                CheckPermissionAndOpenContactsSelector();
            }
        }

        /// <summary>
        /// This runs through the binding with PointsType, so every tab switch also clears the phone
        /// field and restores the contacts icon. Only the tab that matches the type is activated;
        /// Stamps, for example, activates the stamps tab alone.
        /// </summary>
        private void UpdateLoyaltyTabs(LoyaltyPointType pointType)
        {
            _pointsTab.Activated = pointType == LoyaltyPointType.Points;
            _stampsTab.Activated = pointType == LoyaltyPointType.Stamps;

            _stampsTab.Visibility = ViewModel.ShowStamps.ToInvisibleVisibility();
            _pointsTab.Visibility = ViewModel.ShowPoints.ToInvisibleVisibility();

            _phoneInputLayout.Clear();
            SetPhoneInputEmptyState().SafeFireAndForget();
        }

        /// <summary>
        /// The success dialog gets this fragment as its target under FinalDialogRequestCode, so its
        /// int result comes back to OnResult(int, int).
        /// </summary>
        private void OnNavigateToTransferSuccess(LoyaltyPointsSentToNumberNavigationParameter obj)
        {
            var dialogFragment = _fragmentFactory.Instantiate<LoyaltyPointsSentToNumberFragment>();
            dialogFragment.Arguments = obj.ToNavBundle();
            dialogFragment.SetTargetFragment(this, FinalDialogRequestCode);
            dialogFragment.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// The error sheet gets no target, so it sends nothing back here and only dismisses itself.
        /// </summary>
        private void OnNavigateToTransferFailure(LoyaltyTransferErrorViewModel.Parameter parameter)
        {
            var dialogFragment = _fragmentFactory.Instantiate<LoyaltyPointTransferErrorFragment>();
            dialogFragment.Arguments = parameter.ToNavBundle();
            dialogFragment.Show(ParentFragmentManager, null);
        }

        private void CheckPermissionAndOpenContactsSelector()
        {
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this.Context!, global::Android.Manifest.Permission.ReadContacts) != global::Android.Content.PM.Permission.Granted)
            {
                // 312 is the request code that OnRequestPermissionsResult checks for.
                this.RequestPermissions(new[] { global::Android.Manifest.Permission.ReadContacts }, 312);
            }
            else
            {
                OpenContactsSelector();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // An empty grantResults, as when the request is interrupted, matches neither branch,
            // so nothing happens.
            if (requestCode == 312 && grantResults.Length > 0 && grantResults[0] == global::Android.Content.PM.Permission.Granted)
            {
                OpenContactsSelector();
            }

            // On denial the dialog asks whether to open settings. Yes opens the app's system
            // settings page through MAUI AppInfo, and no just closes the dialog.
            if (requestCode == 312 && grantResults.Length > 0 && grantResults[0] != global::Android.Content.PM.Permission.Granted)
            {
                var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(Context)
                    .SetTitle("Отсутствует доступ к контактам")
                    .SetMessage("Для получения списка контактов приложению необходимо дать разрешение на получение контактов.\nОткрыть настройки?")
                    .SetPositiveButton("ДА", (a, b) =>
                    {
                        AppInfo.ShowSettingsUI();
                    })
                    .SetNegativeButton("НЕТ", (a, b) =>
                    {

                    })
                    .SetCancelable(false)
                    .Show();

                // Along with SetCancelable(false), this stops back presses and outside taps from
                // dismissing the dialog, so the user has to pick an answer.
                dialog.SetCanceledOnTouchOutside(false);
            }
        }

        /// <summary>
        /// ContactsFragment gets this fragment as its target, so the chosen phone comes back
        /// through OnResult(int, string).
        /// </summary>
        private void OpenContactsSelector()
        {
            var fragment = _fragmentFactory.Instantiate<ContactsFragment>();
            fragment.SetTargetFragment(this, 0);
            fragment.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// A fully typed number sends true to the view model and shows the checkmark 50 ms later. A
        /// partial number shows the clear button at once. An empty field shows clear at once and
        /// then the contacts icon 50 ms later, so the contacts icon is what stays.
        /// </summary>
        private void OnPhoneChanged(bool maskFilled, string extractedValue, string formattedValue)
        {
            ViewModel.PhoneText = extractedValue;
            ViewModel.IsPhoneNumberComplete = maskFilled;

            if (maskFilled)
            {
                SetPhoneDoneState().SafeFireAndForget();
            }
            else
            {
                _phoneInputLayout.SetButtonStyle(OutlinedTextInput.ButtonStyle.Clear);
            }

            if (string.IsNullOrEmpty(formattedValue))
            {
                SetPhoneInputEmptyState().SafeFireAndForget();
            }
        }

        private async Task SetPhoneInputEmptyState()
        {
            // The delay lets this style land after any style set in the same pass, such as the
            // clear style set in OnPhoneChanged. Callers don't await it; they go through
            // SafeFireAndForget.
            await Task.Delay(50);
            SetPhoneInputEndIconContactState();
        }

        private async Task SetPhoneDoneState()
        {
            await Task.Delay(50);
            _phoneInputLayout.SetButtonStyle(OutlinedTextInput.ButtonStyle.Checkmark);
        }

        private void SetPhoneInputEndIconContactState()
        {
            _phoneInputLayout.SetButtonStyle(OutlinedTextInput.ButtonStyle.Contacts);
        }


        /// <summary>
        /// Any int from the success dialog pops back through the entry named
        /// LoyaltyTransferFlowBackstack, inclusive, which removes the whole transfer flow.
        /// </summary>
        public void OnResult(int requestCode, int value)
        {
            ParentFragmentManager.PopBackStack("LoyaltyTransferFlowBackstack", AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
        }

        /// <summary>
        /// The phone number picked in ContactsFragment is handed to the view model.
        /// </summary>
        public void OnResult(int requestCode, string value)
        {
            ViewModel.OnContactPhoneSelected(value);
        }

        protected override void OnNavigationButtonClick()
        {
            // The keyboard is hidden before the screen leaves. Context and View must both be
            // non-null here.
            var inputManager = AndroidX.Core.Content.ContextCompat.GetSystemService(this.Context!, Java.Lang.Class.FromType(typeof(global::Android.Views.InputMethods.InputMethodManager))) as global::Android.Views.InputMethods.InputMethodManager;
            inputManager!.HideSoftInputFromWindow(View!.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);

            ParentFragmentManager.PopBackStack();

            // For stamps one more back stack entry is popped, so back skips an extra screen.
            if (ViewModel.PointsType == LoyaltyPointType.Stamps)
            {
                ParentFragmentManager.PopBackStack();
            }
        }
    }
}
