// Stand-in for the Android host (Mono.Android): android.location.LocationManager. The host has no location
// hardware: no provider is enabled.
using Android.Content;
using Android.Runtime;

namespace Android.Locations
{
    [Register("android/location/LocationManager")]
    public class LocationManager : Java.Lang.Object
    {
        public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";

        private static readonly LocationManager Instance = new LocationManager();

        public static LocationManager FromContext(Context context) => Instance;

        public bool IsLocationEnabled => false;
    }
}
