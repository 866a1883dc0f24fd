/*
 * Full-screen bottom sheet dialog whose only content is a DialogInfoPageFragment, which receives
 * this dialog's Arguments unchanged.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Lanmerio.Android.InfoPages;
using Google.Android.Material.BottomSheet;

namespace Lanmerio.Android.Base;

public class BottomSheetInfoPageFragmentContainer : BaseBottomSheetDialogFragment
{
    protected override int LayoutId => Resource.Layout.bottom_sheet_info_pages_container;
    public override  int  Theme    => Resource.Style.Theme_Lanmerio_BottomSheetInfoPages;
    protected override bool FullScreen => true;


    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Skipped on recreation so the restored child page is not swapped for a new one.
        if (savedInstanceState == null)
        {
            ChildFragmentManager.Replace<DialogInfoPageFragment>(Resource.Id.container_root, Arguments)
                .Commit();
        }
    }
}
