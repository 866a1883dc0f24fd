// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): Launcher and
// Browser hand a URI to another app of the device. There is none on this host: the URI is logged and the
// call reports that it was handed on.
using System;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Launcher
    {
        public static Task<bool> OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine($"[Launcher] open {uri}");
            return Task.FromResult(true);
        }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(new Uri(uri), options);

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Console.WriteLine($"[Browser] open {uri} ({options?.LaunchMode ?? BrowserLaunchMode.SystemPreferred})");
            return Task.FromResult(true);
        }
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; } = BrowserLaunchMode.SystemPreferred;
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }
}
