/*
 * Contract for intercepting fragment navigation: one method decides whether to take over a move
 * between two fragments, the other carries it out.
 */
using AndroidX.Fragment.App;
namespace Lanmerio.Android.Navigation
{
    public interface INavigationOverride
    {
        bool ShouldOverrideNavigation(AndroidX.Fragment.App.Fragment currentFragment, AndroidX.Fragment.App.Fragment destination);

        void Navigate(AndroidX.Fragment.App.Fragment currentFragment, AndroidX.Fragment.App.Fragment destination);
    }
}
