/*
 * Builds a version string: it decodes a fixed salt, appends the device's build version, and
 * returns the MD5 hash of the combined text from HashHelper.
 */
using System.Text;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart.Managers;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.InfoPages.ServiceErrors;

internal class NetworkSettings : INetworkSettings
{
    private readonly string Version;

    public NetworkSettings(IDeviceService deviceService)
    {
        Version = deviceService.BuildVersion;
    }
    
    public string GetVersionString()
    {
        var content = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes("VERSION_SALT_PLACEHOLDER")).Decode();

        return HashHelper.GetMD5(content + Version);
    }
}
