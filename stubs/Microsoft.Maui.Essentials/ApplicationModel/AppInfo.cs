// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): AppInfo, the
// installed app's facts, as plain values.
using System;

namespace Microsoft.Maui.ApplicationModel
{
    public static class AppInfo
    {
        public static string VersionString => "1.0.0";

        public static Version Version => Version.Parse(VersionString);

        public static string BuildString => "1";

        /// <summary>Opens the app's page in the system settings: on this host there is none, so it is only logged.</summary>
        public static void ShowSettingsUI() => Console.WriteLine("[AppInfo] ShowSettingsUI");
    }
}
