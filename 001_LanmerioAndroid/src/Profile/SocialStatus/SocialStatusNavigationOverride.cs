/*
 * Takes over navigation to the two social status fragments and shows them as dialogs on the
 * current activity's support fragment manager. ShouldOverrideNavigation decides whether a
 * destination qualifies, and Navigate shows it.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Android.Profile.SocialStatus;
using AndroidX.Fragment.App;
using INavigationOverride = Lanmerio.Android.Navigation.INavigationOverride;

namespace Lanmerio.Android.Profile.SocialStatus;

public class SocialStatusNavigationOverride : INavigationOverride
{
    readonly List<Type> _typesToOverride = new()
    {
        typeof(ConfirmedSocialStatusFragment),
        typeof(UnconfirmedSocialStatusFragment)
    };

    public void Navigate(Fragment currentFragment, Fragment destination)
    {
        if (destination is DialogFragment dialogFragment)
        {
            dialogFragment.Show(currentFragment.Activity!.SupportFragmentManager, null);
        }
    }

    public bool ShouldOverrideNavigation(Fragment currentFragment, Fragment destination)
    {
        // Type matching is exact, so a subclass of either fragment does not qualify. Any
        // destination that is not a DialogFragment is also rejected.
        return _typesToOverride.Contains(destination.GetType()) && destination is DialogFragment;
    }
}
