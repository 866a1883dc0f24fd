// Stand-in for the Microsoft.AppCenter package (retired SDK, not served by the registry): starting the
// SDK and naming the user are accepted and dropped; there is no AppCenter backend to report to.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }

        public static void SetUserId(string userId)
        {
        }
    }
}
