using System;
using System.Collections.Generic;
using AndroidX.Fragment.App;
using Lanmerio.Android.NewYearGame;

namespace Lanmerio.Android.Navigation;

/// <summary>
/// Shows the game popup as a dialog instead of adding it to the screen stack.
/// </summary>
public class GameNavigationOverride : INavigationOverride
{
    private readonly List<Type> _typesToOverride = new()
    {
        typeof(SantaPopupDialogFragment)
    };

    public bool ShouldOverrideNavigation(Fragment currentFragment, Fragment destination)
    {
        return _typesToOverride.Contains(destination.GetType()) && destination is DialogFragment;
    }

    public void Navigate(Fragment currentFragment, Fragment destination)
    {
        if (destination is DialogFragment dialogFragment)
        {
            dialogFragment.Show(currentFragment.Activity!.SupportFragmentManager, null);
        }
    }
}
