/*
 * Reads self-scanning start data from a full link. It succeeds only when the query has a "data"
 * value and "type" equals "selfscanning_start".
 */
using System.Web;

namespace Lanmerio.Common.Managers.UniversalLink
{
    public class UniversalLinkParser
    {
        public bool TryParseStartQrLink(Uri? fullUrl, out string qrData)
        {
            qrData = null!;
            if (fullUrl == null)
            {
                return false;
            }

            var query = HttpUtility.ParseQueryString(fullUrl.Query);

            qrData = query["data"]!;
            var type = query["type"];

            // For example, "?type=selfscanning_start&data=X" returns true with X. Another type
            // returns false but still sets qrData.
            return qrData != null && type == "selfscanning_start";
        }
    }
}
