/*
 * Lists the outcomes for leaving a screen: navigation is possible, delayed or impossible.
 */
namespace Lanmerio.Common.Navigation;

public enum NavigationPossibilityType
{
    Possible,
    Delayed,
    Impossible
}
