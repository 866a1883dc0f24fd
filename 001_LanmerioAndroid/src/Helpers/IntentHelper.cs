using System.Globalization;
using Android.Content;

namespace Lanmerio.Android.Helpers;

public static class IntentHelper
{
    /// <summary>
    /// A geo intent that map and navigation apps answer with a route to the point.
    /// </summary>
    public static Intent GetBuildRouteIntent(double latitude, double longitude)
    {
        var point = string.Format(CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);
        return new Intent(Intent.ActionView, global::Android.Net.Uri.Parse($"geo:{point}?q={point}"));
    }
}
