using System;
using System.Reactive;
using Android.OS;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardBlock;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardBlockOptionsFragment : BaseBottomSheetDialogFragment<LoyaltyCardBlockOptionsViewModel>
    {
        private readonly FragmentFactory _fragmentFactory;

        /// <param name="newViewModel"><inheritdoc /></param>
        public LoyaltyCardBlockOptionsFragment(
            Func<Fragment, LoyaltyCardBlockOptionsViewModel> newViewModel, 
            FragmentFactory fragmentFactory) : base(newViewModel)
        {
            _fragmentFactory = fragmentFactory;
        }

        /// <inheritdoc />
        protected override int LayoutId => Resource.Layout.fragment_loyalty_card_block_options;

        /// <inheritdoc />
        public override int Theme => Resource.Style.DialogStyleWrapContent;

        /// <inheritdoc />
        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed in OnCreate so the commands outlive view recreation of the bottom sheet.
            ViewModel.CloseCommand.SafeSubscribe(OnClose, this);
            ViewModel.GoToReattachPlasticCardCommand.SafeSubscribe(OpenReattachCard, this);
        }

        private void OnClose(Unit _) => Dismiss();

        private void OpenReattachCard(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
        {
            // The options sheet is closed first, then the rollout dialog is shown on the activity
            // manager, because this dialog's own managers go away with it.
            Dismiss();
            _fragmentFactory.Instantiate<LoyaltyRolloutCardOptionsDialogFragment>().Show(RequireActivity().SupportFragmentManager, null);
        }
    }
}
