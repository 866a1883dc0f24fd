using Android.App;
using Android.Content.Res;

namespace Lanmerio.Android.Helpers;

public static class UserFontSizeHelper
{
    /// <summary>
    /// The largest system font scale the text pages still lay out with.
    /// </summary>
    private const float MaxFontScale = 1.3f;

    /// <summary>
    /// Caps the user's font scale for the activity, so large system fonts do not break the page.
    /// </summary>
    public static void AdjustFontScale(this Configuration configuration, Resources resources, Activity activity)
    {
        if (configuration.FontScale <= MaxFontScale)
        {
            return;
        }

        configuration.FontScale = MaxFontScale;
        var metrics = resources.DisplayMetrics;
        metrics.ScaledDensity = configuration.FontScale * metrics.Density;
        activity.Resources.UpdateConfiguration(configuration, metrics);
    }
}
