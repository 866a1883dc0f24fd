/*
 * Shows the can't-scan-card screen as a bottom sheet dialog, supplying only its theme and layout,
 * while the view model comes from the factory handed to the base class.
 */
using System;
using Android.Runtime;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels;

namespace Lanmerio.Android.LoyaltyProgram;

internal class CantScanLoyaltyCardFragment
    : BaseBottomSheetDialogFragment<CantScanLoyaltyCardViewModel>
{
    public CantScanLoyaltyCardFragment(Func<Fragment, CantScanLoyaltyCardViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override int Theme => Resource.Style.Theme_BottomSheetDialog;
    protected override int LayoutId => Resource.Layout.fragment_cant_scan_card;
}
