using System;
using System.Diagnostics.CodeAnalysis;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer
{
    class LoyaltyPointsTransferOptionsFragment
        : BaseToolbarFragment<LoyaltyPointsTransferOptionsViewModel>
    {
        /// <summary>
        /// Back-stack entry name shared by both transfer screens, so the charity screen can pop
        /// back to it and end the whole flow at once.
        /// </summary>
        public const string NavTag = "LoyaltyTransferFlowBackstack";

        private ViewGroup _pointsTab;
        private ViewGroup _stampsTab;

        protected override int LayoutId => Resource.Layout.loyalty_points_transfer_options_layout;

        public LoyaltyPointsTransferOptionsFragment(Func<Fragment, LoyaltyPointsTransferOptionsViewModel> newViewModel)
            : base(newViewModel)
        {
        }

        protected override bool HasNavigationButton()
            => true;

        /// <summary>
        /// Exactly one tab is activated for a given type; the stamps tab is hidden rather than
        /// removed, so it keeps its space in the layout.
        /// </summary>
        private void UpdateLoyaltyTabs(LoyaltyPointType pointType)
        {
            _pointsTab.Activated = pointType == LoyaltyPointType.LoyaltyPoints;
            _stampsTab.Activated = pointType == LoyaltyPointType.PartnerStamps;
            _stampsTab.Visibility = ViewModel.ShowStamps.ToInvisibleVisibility();
        }

        private void OnNavigateToCharityTransfer(LoyaltyPointsTransferNavigationParameter parameter)
        {
            // Hiding instead of replacing keeps this screen and its state alive, so popping the
            // entry shows it again unchanged.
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
