// Stand-in for the Microsoft.AppCenter.Crashes package (retired SDK, not served by the registry):
// handled errors are accepted and dropped.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}
