using Android.Views;
using Google.Android.Material.BottomSheet;

namespace Lanmerio.Android.Common;

/// <summary>
/// Keeps a bottom sheet expanded by forcing it back whenever it settles collapsed or half-expanded.
/// </summary>
public class LockableBottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
{
    private readonly BottomSheetBehavior _behavior;

    public LockableBottomSheetCallback(BottomSheetBehavior behavior)
    {
        _behavior = behavior;
    }

    public override void OnSlide(View bottomSheet, float newState)
    {
        // Blocked anyway
    }

    public override void OnStateChanged(View bottomSheet, int state)
    {
        // Make the state always expanded, when try to collapse or half-expand it
        if (state == BottomSheetBehavior.StateHalfExpanded || state == BottomSheetBehavior.StateCollapsed)
        {
            // Setting State from inside the state callback makes the behavior animate back to
            // expanded.
            _behavior.State = BottomSheetBehavior.StateExpanded; // force back to expanded
        }
    }
}
