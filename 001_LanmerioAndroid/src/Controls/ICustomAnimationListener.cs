/*
 * Reports the end of a dot animation with its direction and position.
 */
namespace Lanmerio.Android.Controls;

public enum DotDirection
{
    Left,
    Right
}

public interface ICustomAnimationListener
{
    void OnAnimationEnd (DotDirection dotDirection, int position);
}
