// Stand-in for Google Play services (Android.Gms.Common): the availability check. Play services are a
// device service, present on this stand-in device as in the SMS retriever's stand-in: the check says Success.
using Android.Content;
using Android.Runtime;

namespace Android.Gms.Common
{
    [Register("com/google/android/gms/common/ConnectionResult")]
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    [Register("com/google/android/gms/common/GoogleApiAvailability")]
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public virtual int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }
}
