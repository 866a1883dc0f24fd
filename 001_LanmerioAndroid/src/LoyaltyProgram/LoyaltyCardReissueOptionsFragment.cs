/*
 * Runs a bottom sheet with a title, a message and two buttons: dismiss, or ask for a new card. The
 * bottom sheet uses a non-dimming theme. Choosing a new card is passed to the view model, which
 * answers through NavigateToReattachPlasticCommand with a navigation parameter. The fragment then
 * closes itself and opens the reattach-plastic sheet, passing that parameter as the new fragment's
 * arguments.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardBlock;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using System;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardReissueOptionsFragment : BaseBottomSheetDialogFragment<LoyaltyCardReissuePlasticOptionsViewModel>
    {
        private readonly FragmentFactory _fragmentFactory;
        public LoyaltyCardReissueOptionsFragment(Func<Fragment, LoyaltyCardReissuePlasticOptionsViewModel> newViewModel,
            FragmentFactory fragmentFactory) : base(newViewModel)
        {
            _fragmentFactory = fragmentFactory;
        }

        protected override int LayoutId => Resource.Layout.loyalty_card_reissue_options_dialog;

        public override int Theme => Resource.Style.BottomSheetThemeNonDim;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleLabel = view.FindViewById<TextView>(Resource.Id.title)!;
            var messageLabel = view.FindViewById<TextView>(Resource.Id.message)!;
            var dismissButton = view.FindViewById<Button>(Resource.Id.dismiss_button)!;
            var newCardButton = view.FindViewById<Button>(Resource.Id.new_card_button)!;

            titleLabel.Text = ViewModel.ScreenTitle;
            messageLabel.Text = ViewModel.ScreenDialogMessage;
            dismissButton.Text = ViewModel.DismissButtonText;
            newCardButton.Text = ViewModel.WantANewCardButtonText;

            // The dismiss button closes the sheet directly, and the new-card button only informs
            // the view model; the bindings are disposed when the view is destroyed.
            new EBinding
            {
                { dismissButton, nameof(View.Click), Dismiss },
                { newCardButton, nameof(View.Click), ViewModel.OnWantANewCardSelected },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Navigation happens only when the view model raises this command, and the
            // subscription ends with the view lifecycle.
            ViewModel.NavigateToReattachPlasticCommand.SafeSubscribe(OnNavigateToReattach, ViewLifecycleOwner);
        }

        /// <summary>
        /// The reattach fragment builds its view model from its arguments, so they must be set
        /// before Show; it is shown through ParentFragmentManager and not as a child of this sheet.
        /// </summary>
        private void OnNavigateToReattach(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
        {
            Dismiss();
            var fragment = _fragmentFactory.Instantiate<LoyaltyCardReattachPlasticFragment>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(ParentFragmentManager, null);
        }
    }
}
