using Android.Content;
using Android.Gms.Common;

namespace Lanmerio.Android.Helpers;

public static class GooglePlayHelper
{
    /// <summary>
    /// True when Google Play services are installed and usable; the result code says why not.
    /// </summary>
    public static bool PlayServicesAvailable(Context context, out int resultCode)
    {
        resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
        return resultCode == ConnectionResult.Success;
    }
}
