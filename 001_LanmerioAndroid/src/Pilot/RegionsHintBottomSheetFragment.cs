/*
 * Bottom sheet dialog that shows the fragment_regions_hint layout in the bottom-sheet theme,
 * driven by a NewLoyaltyProgramAvailableViewModel. It adds no behaviour beyond choosing the layout
 * and theme.
 */
using System;
using Android.Widget;
using AndroidX.Core.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Home;
using Java.Lang;

namespace Lanmerio.Android.Pilot;

internal class RegionsHintBottomSheetFragment : BaseBottomSheetDialogFragment<NewLoyaltyProgramAvailableViewModel>
{
    public RegionsHintBottomSheetFragment(Func<AndroidX.Fragment.App.Fragment, NewLoyaltyProgramAvailableViewModel> newViewModel) : base(newViewModel)
    {
    }
    
    public override int Theme => Resource.Style.BottomSheetDialogTheme;

    protected override int LayoutId => Resource.Layout.fragment_regions_hint;
}
