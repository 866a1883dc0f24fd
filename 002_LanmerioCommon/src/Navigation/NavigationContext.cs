/*
 * Holds navigation state shared between services: flags plus the pending delayed and after-login
 * destinations. Reset clears only ShouldNavigateToSScan, leaving pending destinations untouched.
 */
using System;

namespace Lanmerio.Common.Navigation;

public class NavigationContext : INavigationContext
{
    public bool ShouldNavigateToSScan { get; set; }
    public Type? DelayedNavigationType { get; set; }
    public object? DelayedNavigationParameter { get; set; }
    public Type? AfterAuthNavigationType { get; set; }
    public object? AfterAuthNavigationParameter { get; set; }
    public bool IsStartForExtraOnboardingsShowed { get; set; }

    public void Reset()
    {
        ShouldNavigateToSScan = false;
    }
}
