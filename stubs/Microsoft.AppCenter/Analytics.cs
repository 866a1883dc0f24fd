// Stand-in for the Microsoft.AppCenter.Analytics package (retired SDK, not served by the registry):
// events are accepted and dropped.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
