/*
 * Mutable display state of one indicator dot, read at draw time.
 */
namespace Lanmerio.Android.Controls;

public class Dot
{
    public DotState State { get; set; }

    public enum DotState
    {
        Small, Medium, Inactive, Active
    }
}
