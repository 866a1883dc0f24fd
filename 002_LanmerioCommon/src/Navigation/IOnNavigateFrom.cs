namespace Lanmerio.Common.Navigation;

/// <summary>
/// Called when leaving a screen, to decide what happens to a requested navigation.
/// </summary>
public interface IOnNavigateFrom
{
    /// <summary>
    /// Возможна ли отложенная/невыполненная навигация
    /// </summary>
    NavigationPossibilityType OnNavigateFrom();
}
