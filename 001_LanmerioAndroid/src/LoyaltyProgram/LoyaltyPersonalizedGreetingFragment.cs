using Android.OS;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using System;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyPersonalizedGreetingFragment : BaseBottomSheetDialogFragment<LoyaltyPersonalizedGreetingViewModel>
    {
        public LoyaltyPersonalizedGreetingFragment(Func<AndroidX.Fragment.App.Fragment, LoyaltyPersonalizedGreetingViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.loyalty_personalized_greeting;

        public override int Theme => Resource.Style.Theme_Lanmerio_LoyaltyViewpager;

        /// <summary>
        /// The view model is told after base teardown, whenever the fragment is destroyed, so
        /// closing is reported however the sheet went away.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.OnClose();
        }
    }
}
