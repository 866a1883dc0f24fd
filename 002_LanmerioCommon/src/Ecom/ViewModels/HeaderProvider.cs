/*
 * Produces signing headers for requests: a hash, the current Unix timestamp and the app build
 * version, under three keys obtained by calling Decode on static strings. The hash is the MD5 of
 * the network settings' version string, the URL and the timestamp concatenated, so it changes on
 * each call as the timestamp changes. IsValidHeaders checks only that all three keys are present,
 * not their values.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart.Managers;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram.Mappers;

namespace Lanmerio.Common.Ecom.ViewModels;

internal class HeaderProvider : IHeaderProvider
{
    /// <summary>
    /// The build version is captured once at construction and reused for every header set.
    /// </summary>
    private readonly string BuildVersion;

    private static readonly string HashKey = "YXV0aF9oYXNo".Decode();
    private static readonly string TimestampKey = "dGltZXN0YW1w".Decode();
    private static readonly string VersionKey = "YnVpbGRfdmVyc2lvbg==".Decode();

    private readonly string Salt;

    public HeaderProvider(
        INetworkSettings settings,
        IDeviceService deviceService)
    {
        BuildVersion = deviceService.BuildVersion;
        Salt = settings.GetVersionString();
    }

    public IDictionary<string, string> GetHeaders(string url)
    {
        // The timestamp is read once so the value that is hashed and the value that is sent are
        // identical.
        var currentTimestamp = TimeHelper.CurrentUnixTimeStamp.ToString();

        return new Dictionary<string, string>()
        {
            { HashKey, GetHash(url, currentTimestamp) },
            { TimestampKey, currentTimestamp },
            { VersionKey, BuildVersion },
        };
    }

    /// <summary>
    /// A null or empty dictionary is invalid.
    /// </summary>
    public bool IsValidHeaders(IDictionary<string, string> headers)
    {
        return headers != null && headers.Count > 0
                               && headers.ContainsKey(HashKey)
                               && headers.ContainsKey(TimestampKey)
                               && headers.ContainsKey(VersionKey);
    }
    
    /// <summary>
    /// The order is salt, then URL, then timestamp. For example, salt "s", URL "/a" and time "100"
    /// give the hash input "s/a100".
    /// </summary>
    private string GetHash(string url, string timestamp)
    {
        string toHash = Salt + url + timestamp;

        return HashHelper.GetMD5(toHash);
    }
}
