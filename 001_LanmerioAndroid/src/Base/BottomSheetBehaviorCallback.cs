/*
 * Snaps a bottom sheet back to expanded as soon as the user starts dragging it, so a drag never
 * collapses or hides it; slide progress is ignored.
 */
using Android.Views;
using Google.Android.Material.BottomSheet;

namespace Lanmerio.Android.Base;

public class BottomSheetBehaviorCallback : BottomSheetBehavior.BottomSheetCallback
{
    public override void OnSlide(View bottomSheetView, float newState)
    {
    }
    
    public override void OnStateChanged(View bottomSheetView, int newState)
    {
        if (newState != BottomSheetBehavior.StateDragging)
        {
            return;
        }
        var sheet = BottomSheetBehavior.From(bottomSheetView);
        sheet.State = BottomSheetBehavior.StateExpanded;
    }
}
