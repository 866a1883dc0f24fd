/*
 * Cashback bottom sheet whose view model comes from the factory passed in; it adds nothing beyond
 * choosing the layout and the modified dialog theme.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Common.Cashback;
using BottomSheetBehavior = Google.Android.Material.BottomSheet.BottomSheetBehavior;

namespace Lanmerio.Android.Controls.Dialogs
{
    class CashbackQrCodePopup : BaseBottomSheetDialogFragment<CashbackBottomSheetViewModel>
    {
        public CashbackQrCodePopup(Func<Fragment, CashbackBottomSheetViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.cashback_bottom_sheet;

        public override int Theme => Resource.Style.BottomSheetModifiedDialogTheme;
    }
}
