// Stands in for Android starting the app (the phone's OS, its launcher and its touch screen): it loads the
// app, creates its [Application] and runs OnCreate, launches its [Activity(MainLauncher = true)] through the
// Android stand-in (stubs/Android) and runs the main loop. It prints each activity and fragment the app
// shows and each dialog and snackbar it raises (toasts the stand-in prints itself), and reads a person's
// touches from standard input, one a line, run on the main loop by the stand-in's touch screen
// (HostTouches, which lists them); "quit" or the end of the input ends the program, and so does the app
// ending its process with nothing to start (when it restarts itself, the stand-in starts it again in place).
using System;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;

namespace Lanmerio.Host
{
    internal static class Program
    {
        // The app's assembly, as the package Android installs.
        private const string AppAssembly = "Lanmerio.Android";

        // A line waits until the screen has been still this long.
        private static readonly TimeSpan Still = TimeSpan.FromSeconds(1);

        private static int Main()
        {
            // Android gives the app a private storage folder with its documents folder in it: here a home
            // folder under the app data directory.
            var home = System.IO.Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "home");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Assembly.Load(AppAssembly);
            AndroidHost.Navigated += screen => Report(screen is Activity ? "Activity" : "Fragment", HostTouches.Describe(screen));
            HostDisplay.Shown += shown => Report(shown is Dialog ? "Dialog" : "Snackbar", HostTouches.Describe(shown));
            try
            {
                AndroidHost.StartApplication();
                AndroidHost.LaunchMain();
                new Thread(ReadTouches) { IsBackground = true, Name = "touches" }.Start();
                Looper.Loop();
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine($"[Android] the app has stopped: {e}");
                return 1;
            }
        }

        private static void Report(string kind, string what) => Console.WriteLine($"[{kind}] {what}");

        /// <summary>Reads the touches; each runs on the main loop once the screen is still, the next after it.</summary>
        private static void ReadTouches()
        {
            while (HostTouches.Run(Console.ReadLine(), Console.Out, Still))
            {
            }
            new Handler(Looper.MainLooper).Post(Looper.MainLooper.Quit);
        }
    }
}
