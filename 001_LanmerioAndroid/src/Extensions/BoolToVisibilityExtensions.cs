using Android.Views;

namespace Lanmerio.Android.Extensions;

public static class BoolToVisibilityExtensions
{
    /// <summary>
    /// True shows the view, false removes it from the layout.
    /// </summary>
    public static ViewStates ToVisibility(this bool value)
    {
        return value ? ViewStates.Visible : ViewStates.Gone;
    }

    /// <summary>
    /// True shows the view, false hides it but keeps its space in the layout.
    /// </summary>
    public static ViewStates ToInvisibleVisibility(this bool value)
    {
        return value ? ViewStates.Visible : ViewStates.Invisible;
    }
}
