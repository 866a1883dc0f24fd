/*
 * Bottom sheet that offers to block the loyalty card, or to block and reissue it. OnCreate
 * subscribes to the close and reattach commands for the fragment's lifetime. OnViewCreated fills
 * in static texts and binds the progress indicator to the InProgress state and both buttons to
 * view model handlers. Reattach dismisses this sheet and shows the rollout card options dialog.
 */
using System;
using System.Reactive;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardBlock;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using Lanmerio.Common.Common;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardBlockOptionsFragment : BaseBottomSheetDialogFragment<LoyaltyCardBlockOptionsViewModel>
    {
        /// <summary>
        /// Used in OpenReattachCard to create the follow-up dialog.
        /// </summary>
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
            ViewModel.CloseCommand.SafeSubscribe(OnClose, this);
            ViewModel.GoToReattachPlasticCardCommand.SafeSubscribe(OpenReattachCard, this);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The null-forgiving operators assert that each id exists in this layout.
            var titleLabel = view.FindViewById<TextView>(Resource.Id.title)!;
            var blockButton = view.FindViewById<Button>(Resource.Id.block_button)!;
            var blockAndReissueButton = view.FindViewById<Button>(Resource.Id.block_and_reissue_button)!;
            var progress = view.FindViewById<View>(Resource.Id.progress)!;

            titleLabel.Text = ViewModel.ScreenTitle;
            blockButton.Text = ViewModel.PerformBlockButtonText;
            blockAndReissueButton.Text = ViewModel.PerformBlockAndReissueButtonText;

            // The progress expression is re-evaluated when State changes, so the indicator shows
            // only while State equals InProgress.
            new EBinding
            {
                () => progress.SetVisibility(ViewModel.State == VisualState.InProgress),
                { blockButton, nameof(View.Click), ViewModel.OnPerformBlockButtonSelected },
                { blockAndReissueButton, nameof(View.Click), ViewModel.OnPerformBlockAndReissueButtonSelected },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void OnClose(Unit _) => Dismiss();

        private void OpenReattachCard(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
        {
            Dismiss();
            // The dialog is shown on the activity's fragment manager, so it does not depend on
            // this sheet, which was just dismissed.
            _fragmentFactory.Instantiate<LoyaltyRolloutCardOptionsDialogFragment>().Show(RequireActivity().SupportFragmentManager, null);
        }
    }
}
