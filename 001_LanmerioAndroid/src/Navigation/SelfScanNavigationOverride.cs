using System;
using System.Collections.Generic;
using AndroidX.Fragment.App;
using Lanmerio.Android.Ecom.PriceChecker;

namespace Lanmerio.Android.Navigation;

/// <summary>
/// Shows the self-scan sheets (barcode entry, scanned product) as dialogs over the scanner
/// instead of adding them to the screen stack.
/// </summary>
public class SelfScanNavigationOverride : INavigationOverride
{
    private readonly List<Type> _typesToOverride = new()
    {
        typeof(PriceCheckerEnterBarcodeFragment),
        typeof(PriceCheckerProductPopupFragment)
    };

    public bool ShouldOverrideNavigation(Fragment currentFragment, Fragment destination)
    {
        return _typesToOverride.Contains(destination.GetType()) && destination is DialogFragment;
    }

    public void Navigate(Fragment currentFragment, Fragment destination)
    {
        if (destination is DialogFragment dialogFragment)
        {
            dialogFragment.Show(currentFragment.ChildFragmentManager, null);
        }
    }
}
