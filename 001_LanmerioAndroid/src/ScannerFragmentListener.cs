using System.Reflection;
using Android.Views;
using AndroidX.Fragment.App;
using Lanmerio.Android.Ecom.PriceChecker;

namespace Lanmerio.Android;

/// <summary>
/// Keeps the screen on while a fragment marked [ScannerFragment] is resumed, so the camera
/// scanner does not dim away mid-scan.
/// </summary>
public class ScannerFragmentListener : FragmentManager.FragmentLifecycleCallbacks
{
    public override void OnFragmentResumed(FragmentManager fm, Fragment f)
    {
        base.OnFragmentResumed(fm, f);
        if (IsScanner(f))
        {
            f.Activity?.Window?.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }

    public override void OnFragmentPaused(FragmentManager fm, Fragment f)
    {
        base.OnFragmentPaused(fm, f);
        if (IsScanner(f))
        {
            f.Activity?.Window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }
    }

    private static bool IsScanner(Fragment fragment)
    {
        return fragment.GetType().GetCustomAttribute<ScannerFragmentAttribute>() != null;
    }
}
