namespace Lanmerio.Android.Helpers;

public static class AppInstallHelper
{
    /// <summary>
    /// An app the user may be sent to install: its store page.
    /// </summary>
    public class ExternalApp
    {
        public ExternalApp(string packageName)
        {
            PackageName = packageName;
        }

        public string PackageName { get; }

        public global::Android.Net.Uri Uri => global::Android.Net.Uri.Parse($"market://details?id={PackageName}");
    }
}
