using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardBlock;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using System;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// Bottom sheet offering reissue choices; picking reattach swaps it for the reattach sheet.
    /// </summary>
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

        private void OnNavigateToReattach(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
        {
            // This sheet is dismissed before the reattach sheet is shown on the parent manager, so
            // the new sheet does not belong to it. The parameter travels as arguments so it
            // survives fragment recreation.
            Dismiss();
            var fragment = _fragmentFactory.Instantiate<LoyaltyCardReattachPlasticFragment>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(ParentFragmentManager, null);
        }
    }
}
