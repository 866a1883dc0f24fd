/*
 * Shows the loyalty transfer options screen, with points and stamps tabs, the current balance and
 * two destinations: a phone number or charity. Fixed texts are copied from the view model once,
 * while the title, balance, tab state, option enablement and click handlers are bound through
 * EBind for the lifetime of the view. Tapping an option calls the view model, which replies
 * through a navigation command carrying the transfer parameter. The fragment then hides itself and
 * adds the chosen transfer fragment in one back-stack transaction named NavTag, so Back or a named
 * pop restores this screen.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer
{
    class LoyaltyPointsTransferOptionsFragment
        : BaseToolbarFragment<LoyaltyPointsTransferOptionsViewModel>
    {
        /// <summary>
        /// Name of every back-stack transaction this screen commits; the charity screen pops to
        /// this name inclusively to unwind the whole flow back here.
        /// </summary>
        public const string NavTag = "LoyaltyTransferFlowBackstack";

        /// <summary>
        /// Kept as fields, not locals, because UpdateLoyaltyTabs runs from the binding after
        /// OnViewCreated has returned.
        /// </summary>
        private ViewGroup _pointsTab;
        private ViewGroup _stampsTab;

        protected override int LayoutId => Resource.Layout.loyalty_points_transfer_options_layout;

        public LoyaltyPointsTransferOptionsFragment(Func<Fragment, LoyaltyPointsTransferOptionsViewModel> newViewModel)
            : base(newViewModel)
        {
        }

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
            var phoneNumberOption = view.FindViewById<View>(Resource.Id.phone_number_option)!;
            var phoneNumberOptionTitle = view.FindViewById<TextView>(Resource.Id.phone_number_option_title)!;
            var phoneNumberOptionDescription = view.FindViewById<TextView>(Resource.Id.phone_number_option_description)!;
            var charityOption = view.FindViewById<View>(Resource.Id.charity_option)!;
            var charityOptionTitle = view.FindViewById<TextView>(Resource.Id.charity_option_title)!;
            var charityOptionDescription = view.FindViewById<TextView>(Resource.Id.charity_option_description)!;
            var transferRulesLabel = view.FindViewById<TextView>(Resource.Id.transfer_rules)!;

            // These texts are set once and not bound, so later changes to these view model
            // properties will not reach the screen.
            pointsTabTitle.Text = ViewModel.PointsTitle;
            stampsTabTitle.Text = ViewModel.StampsTitle;
            phoneNumberOptionTitle.Text = ViewModel.PhoneNumberOptionTitle;
            phoneNumberOptionDescription.Text = ViewModel.PhoneNumberOptionDescription;
            charityOptionTitle.Text = ViewModel.CharityOptionTitle;
            charityOptionDescription.Text = ViewModel.CharityOptionDescription;
            transferRulesLabel.Text = ViewModel.TransferRulesText;

            // Lambdas written with == keep a view property in step with the view model expression,
            // and a lambda that calls a method reruns it when the values it reads change. The
            // braced triples route each view's Click event to a view model action. Disposing on
            // the view lifecycle owner drops all of this when the view is destroyed, so a
            // recreated view does not stack duplicate bindings.
            new EBinding
            {
                () => ToolbarTitle == ViewModel.Title,
                () => UpdateLoyaltyTabs(ViewModel.PointsType),
                () => balanceLabel.Text == ViewModel.PointsBalanceIntString + "," + ViewModel.PointsBalanceFractionString,
                () => phoneNumberOption.Enabled == !ViewModel.IsPointsTransferToUserDisabled,
                () => charityOption.Enabled == !ViewModel.IsPointsTransferToLanmerioFundDisabled,
                { _pointsTab, nameof(View.Click), ViewModel.PointsTabTapped },
                { _stampsTab, nameof(View.Click), ViewModel.StampsTabTapped },
                { phoneNumberOption, nameof(View.Click), ViewModel.OnTransferToPhoneNumberSelected },
                { charityOption, nameof(View.Click), ViewModel.OnTransferToCharitySelected },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Subscriptions are scoped to the view lifecycle, so navigation is only attempted
            // while the view exists.
            ViewModel.NavigateToPhoneNumberTransferCommand.SafeSubscribe(OnNavigateToPhoneNumberTransfer, ViewLifecycleOwner);
            ViewModel.NavigateToCharityTransferCommand.SafeSubscribe(OnNavigateToCharityTransfer, ViewLifecycleOwner);
        }

        /// <summary>
        /// Exactly one tab is activated for the two known types; any other type leaves both
        /// inactive. ShowStamps is read here in the method body rather than in the binding lambda.
        /// </summary>
        private void UpdateLoyaltyTabs(LoyaltyPointType pointType)
        {
            _pointsTab.Activated = pointType == LoyaltyPointType.LoyaltyPoints;
            _stampsTab.Activated = pointType == LoyaltyPointType.PartnerStamps;
            _stampsTab.Visibility = ViewModel.ShowStamps.ToInvisibleVisibility();
        }

        /// <summary>
        /// Hide keeps this fragment alive instead of replacing it, and AddToBackStack lets a pop
        /// reverse both the hide and the add together.
        /// </summary>
        private void OnNavigateToCharityTransfer(LoyaltyPointsTransferNavigationParameter parameter)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<LoyaltyPointsTransferToCharityFragment>(this, args: parameter.ToNavBundle())
                .AddToBackStack(NavTag)
                .Commit();
        }

        private void OnNavigateToPhoneNumberTransfer(LoyaltyPointsTransferNavigationParameter parameter)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<LoyaltyPointsTransferToNumberFragment>(this, args: parameter.ToNavBundle())
                .AddToBackStack(NavTag)
                .Commit();
        }
    }
}
