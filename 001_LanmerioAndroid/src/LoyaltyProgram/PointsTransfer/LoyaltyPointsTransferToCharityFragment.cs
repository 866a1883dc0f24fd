/*
 * Runs the charity transfer step, where the user enters an amount of points or stamps to send. The
 * view model is created from the navigation parameter placed in the fragment arguments by the
 * options screen. Labels are set once, and the amount, tab state, balance, validation error and
 * button enablement are bound for the view's lifetime. The view model signals outcomes through
 * commands. Success opens a dialog targeted back at this fragment, and its result pops the flow
 * back to the options screen. Failure opens an error dialog, and "more details" opens a link in
 * the system browser.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using static Lanmerio.Android.Base.Widgets.OutlinedTextInput;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using Google.Android.Material.Button;
using Lanmerio.Android.Base.Widgets;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer
{
    class LoyaltyPointsTransferToCharityFragment
        : BaseToolbarFragment<LoyaltyPointsTransferToCharityViewModel>,
          IFragmentResultReceiver<int>
    {
        /// <summary>
        /// Passed to SetTargetFragment for the success dialog; OnResult does not check it.
        /// </summary>
        private const int FinalDialogRequestCode = 19101;

        private readonly FragmentFactory _fragmentFactory;

        private EditText _amountInput;

        private ViewGroup _pointsTab;
        private ViewGroup _stampsTab;

        protected override int LayoutId => Resource.Layout.loyalty_points_transfer_to_charity_layout;

        /// <summary>
        /// The view model factory reads the navigation parameter from this fragment's arguments, so
        /// the fragment must be added with the bundle built by the options screen's ToNavBundle
        /// call.
        /// </summary>
        public LoyaltyPointsTransferToCharityFragment(
            Func<LoyaltyPointsTransferNavigationParameter, LoyaltyPointsTransferToCharityViewModel> newViewModel,
            FragmentFactory fragmentFactory)
            : base(thisFragment =>
                   {
                       var parameter = thisFragment.RequireNavParam<LoyaltyPointsTransferNavigationParameter>();
                       return newViewModel.Invoke(parameter);
                   })
            => _fragmentFactory = fragmentFactory;

        protected override bool HasNavigationButton()
            => true;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _pointsTab = view.FindViewById<ViewGroup>(Resource.Id.points_tab)!;
            _stampsTab = view.FindViewById<ViewGroup>(Resource.Id.stamps_tab)!;
            var pointsTabTitle = view.FindViewById<TextView>(Resource.Id.points_tab_title)!;
            var stampsTabTitle = view.FindViewById<TextView>(Resource.Id.stamps_tab_title)!;
            var balanceLabel = view.FindViewById<TextView>(Resource.Id.balance)!;
            var descriptionTitleLabel = view.FindViewById<TextView>(Resource.Id.description_title)!;
            var descriptionLabel = view.FindViewById<TextView>(Resource.Id.description)!;
            var moreDetailsButton = view.FindViewById<TextView>(Resource.Id.more_details_button)!;
            var enterAmountLabel = view.FindViewById<TextView>(Resource.Id.enter_amount_label)!;
            var amountInputLayout = view.FindViewById<OutlinedTextInput>(Resource.Id.amount_input)!;
            var transferButton = view.FindViewById<MaterialButton>(Resource.Id.transfer_button)!;
            // The inner EditText is what the amount binding and the click handler attach to, not
            // the outer OutlinedTextInput wrapper.
            _amountInput = amountInputLayout.EditText;

            ToolbarTitle = ViewModel.ScreenTitle;
            pointsTabTitle.Text = ViewModel.PointsTitle;
            stampsTabTitle.Text = ViewModel.StampsTitle;
            descriptionTitleLabel.Text = ViewModel.TransferOperationDescriptionTitleText;
            descriptionLabel.Text = ViewModel.TransferOperationDescriptionText;
            moreDetailsButton.Text = ViewModel.MoreDetailsLabel;
            enterAmountLabel.Text = ViewModel.EnterPointsLabel;
            amountInputLayout.Hint = ViewModel.PointsHint;
            transferButton.Text = ViewModel.TransferButtonText;

            // Wrapping the handler in a DisposableDelegate whose dispose action unsubscribes it
            // ties the event to the view lifecycle, so recreated views do not pile up handlers.
            amountInputLayout.ButtonTapped += new DisposableDelegate<Action<ButtonStyle>>(
                    AmountInputButtonTapped, h => amountInputLayout.ButtonTapped -= h)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Like the options screen, these bindings are disposed with the view; the amount field
            // is tied to PointsAmount, and the error, button and balance follow the validation and
            // balance properties.
            new EBinding
            {
                () => _amountInput.Text == ViewModel.PointsAmount,
                EqualityFlag.OneWay,
                () => UpdateLoyaltyTabs(ViewModel.PointsType),
                () => balanceLabel.Text == ViewModel.PointsBalanceIntString + "," + ViewModel.PointsBalanceFractionString,
                () => amountInputLayout.SetError(ViewModel.AmountErrorText, !ViewModel.IsAmountValid),
                () => transferButton.Enabled == ViewModel.IsTransferButtonEnabled,
                { _pointsTab, nameof(View.Click), ViewModel.PointsTabTapped },
                { _stampsTab, nameof(View.Click), ViewModel.StampsTabTapped },
                { _amountInput, nameof(View.Click), ViewModel.PointsFieldClicked },
                { moreDetailsButton, nameof(View.Click), ViewModel.OnNavigateToCharityDetailsSelected },
                { transferButton, nameof(View.Click), ViewModel.OnTransferButtonSelected },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            ViewModel.OpenCharityDetailsCommand.SafeSubscribe(NavigateToCharityDetails, ViewLifecycleOwner);
            ViewModel.NavigateToTransferSuccess.SafeSubscribe(OnNavigateToTransferSuccess, ViewLifecycleOwner);
            ViewModel.NavigateToTransferFailure.SafeSubscribe(OnNavigateToTransferFailure, ViewLifecycleOwner);
        }

        /// <summary>
        /// Only the clear button is handled, and other styles do nothing. Clearing goes through the
        /// view model so that PointsAmount remains the source of the amount.
        /// </summary>
        private void AmountInputButtonTapped(ButtonStyle style)
        {
            switch (style)
            {
                case ButtonStyle.Clear:
                    ViewModel.PointsAmount = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Mirrors the options screen's tab logic; a type other than the two known ones activates
        /// neither tab.
        /// </summary>
        private void UpdateLoyaltyTabs(LoyaltyPointType pointType)
        {
            _pointsTab.Activated = pointType == LoyaltyPointType.LoyaltyPoints;
            _stampsTab.Activated = pointType == LoyaltyPointType.PartnerStamps;
            _stampsTab.Visibility = ViewModel.ShowStamps.ToInvisibleVisibility();
        }

        /// <summary>
        /// Setting this fragment as the target with FinalDialogRequestCode is what routes the
        /// dialog's result into OnResult. The dialog is shown on the parent manager without a tag.
        /// </summary>
        private void OnNavigateToTransferSuccess(LoyaltyPointsSentToCharityNavigationParameter obj)
        {
            var dialog = _fragmentFactory.Instantiate<LoyaltyPointsSentToCharityFragment>();
            dialog.Arguments = obj.ToNavBundle();
            dialog.SetTargetFragment(this, FinalDialogRequestCode);
            dialog.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// No target fragment is set here, so this dialog never calls OnResult and the flow is not
        /// unwound.
        /// </summary>
        private void OnNavigateToTransferFailure(LoyaltyTransferErrorViewModel.Parameter parameter)
        {
            var dialog = _fragmentFactory.Instantiate<LoyaltyPointTransferErrorFragment>();
            dialog.Arguments = parameter.ToNavBundle();
            dialog.Show(ParentFragmentManager, null);
        }

        /// <summary>
        /// The keyboard is hidden before popping so it does not stay open over the previous screen.
        /// The pop reverses the transaction that added this fragment and hid the options screen.
        /// </summary>
        protected override void OnNavigationButtonClick()
        {
            var im = global::Android.Views.InputMethods.InputMethodManager.FromContext(Context);
            im.HideSoftInputFromWindow(View.WindowToken, 0);

            ParentFragmentManager.PopBackStack();
        }

        /// <summary>
        /// Ignores both arguments. Flag 1 is FragmentManager.POP_BACK_STACK_INCLUSIVE, so the entry
        /// named NavTag is popped as well, removing this fragment and showing the options screen
        /// again.
        /// </summary>
        public void OnResult(int requestCode, int value)
            => ParentFragmentManager.PopBackStack(LoyaltyPointsTransferOptionsFragment.NavTag, 1);

        /// <summary>
        /// The URL comes from the view model's details command and opens outside the app.
        /// </summary>
        private void NavigateToCharityDetails(string url)
            => LaunchSystemBrowser(url);
    }
}
