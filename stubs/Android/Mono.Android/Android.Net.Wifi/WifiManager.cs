// Stand-in for the Android host (Mono.Android): android.net.wifi.WifiManager. This host has no Wi-Fi radio:
// Wi-Fi is off and there is no connection info.
using Android.Content;
using Android.Runtime;

namespace Android.Net.Wifi
{
    [Register("android/net/wifi/WifiManager")]
    public class WifiManager : Java.Lang.Object
    {
        private static readonly WifiManager Instance = new WifiManager();

        public static WifiManager FromContext(Context context) => Instance;

        public bool IsWifiEnabled => false;

        public WifiInfo ConnectionInfo => null;
    }

    [Register("android/net/wifi/WifiInfo")]
    public class WifiInfo : Java.Lang.Object
    {
        public int IpAddress { get; set; }
    }
}
