/*
 * Supplies Android-specific answers for the shared device service: foreground state, whether
 * location and notifications are on, a readable device model and an IP address. Each value is read
 * on demand from Android system services or build properties, and the model and address lookups
 * turn exceptions into fallback values.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.Locations;
using Android.Net.Wifi;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Location;
using AndroidX.Lifecycle;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.Common;

namespace Lanmerio.Android.Common;

public class AndroidDeviceService : BaseDeviceService
{
    public override bool IsAndroid => true;

    public override Task<ApplicationState> GetApplicationState()
    {
        // A missing activity, or one not derived from AppCompatActivity, counts as background.
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is not AppCompatActivity activity)
        {
            return Task.FromResult(ApplicationState.Background);
        }

        // Started and Resumed both count as foreground, so a visible but unfocused activity
        // reports Foreground.
        return Task.FromResult(activity.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started)
            ? ApplicationState.Foreground
            : ApplicationState.Background);
    }

    public override Task<bool> IsLocationEnabled()
    {
        return Task.FromResult(LocationManagerCompat.IsLocationEnabled(LocationManager.FromContext(Application.Context)));
    }

    public override string? DeviceModel
    {
        get
        {
            try
            {
                var manufacturer = Build.Manufacturer;
                var model = Build.Model;

                // Manufacturer "Maker" with model "Maker Z5" yields "Maker Z5"; model "Z5" yields
                // "Maker Z5" too.
                return model.StartsWith(manufacturer, StringComparison.OrdinalIgnoreCase)
                    ? model
                    : $"{manufacturer} {model}";
            }
            catch
            {
                return "Unknown android device";
            }
        }
    }


    public override Task<bool> NotificationsEnabled()
    {
        var context = Application.Context;

        // Without Play Services this reports false whatever the system notification setting is.
        var available = GooglePlayHelper.PlayServicesAvailable(context, out _);
        if (!available)
        {
            return Task.FromResult(false);
        }

        return Task.FromResult(NotificationManagerCompat.From(context).AreNotificationsEnabled());
    }

    protected override string? GetIpAddress()
    {
        try
        {
            var wifiManager = WifiManager.FromContext(Application.Context);
            var wifiInfo = wifiManager?.ConnectionInfo;

            if (wifiInfo != null && wifiManager!.IsWifiEnabled)
            {
                var ip = wifiInfo.IpAddress;

                // The Wi-Fi address is a little-endian int, lowest byte first: 0x0101A8C0 gives
                // 192.168.1.1.
                return $"{ip & 0xFF}.{ip >> 8 & 0xFF}.{ip >> 16 & 0xFF}.{ip >> 24 & 0xFF}";
            }

            // Otherwise the first IPv4 address of the host is preferred, then whatever address
            // comes first, or null.
            var addresses = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (var address in addresses)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    return address.ToString();
                }
            }

            return addresses.FirstOrDefault()?.ToString();
        }
        catch (Exception)
        {
            // Ignore
        }

        return null;
    }
}
