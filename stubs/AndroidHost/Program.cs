// Stands in for Android starting the app (the phone's OS, its launcher and its touch screen): it loads the
// app, creates its [Application] and runs OnCreate, launches its [Activity(MainLauncher = true)] through the
// Android stand-in (stubs/Android) and runs the main loop. It prints each activity and fragment the app
// shows and each dialog and snackbar it raises (toasts the stand-in prints itself), and reads a person's
// touches from standard input, one a line, run on the main loop:
//   tap <view id name> [n]        a tap on the view, the n-th of that id on the screen (a list's rows): its
//                                 click, else its nearest parent's that takes clicks, as a touch goes
//   type <view id name> <text>    typing the text into the view
//   back                          the back button
//   screen                        the views on the screen: id name, type, text, visibility
//   quit                          ends the program (so does the end of the input)
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Lanmerio.Host
{
    internal static class Program
    {
        // The app's assembly, as the package Android installs.
        private const string AppAssembly = "Lanmerio.Android";

        // A touch waits for its view this long; a line waits until the screen has been still this long.
        private static readonly TimeSpan ViewWait = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan Still = TimeSpan.FromSeconds(1);

        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        private static long _lastChange;

        private static int Main()
        {
            // Android gives the app a private storage folder with its documents folder in it: here a home
            // folder under the app data directory.
            var home = System.IO.Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "home");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Assembly.Load(AppAssembly);
            AndroidHost.Navigated += screen => Report(screen is Activity ? "Activity" : "Fragment", Describe(screen));
            HostDisplay.Shown += shown => Report(shown is Dialog ? "Dialog" : "Snackbar", Describe(shown));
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

        private static void Report(string kind, string what)
        {
            Interlocked.Exchange(ref _lastChange, Clock.ElapsedMilliseconds);
            Console.WriteLine($"[{kind}] {what}");
        }

        private static string Describe(Java.Lang.Object shown) => shown switch
        {
            global::AndroidX.Fragment.App.Fragment fragment => $"{fragment.GetType().FullName} in {fragment.Activity?.GetType().Name}",
            global::AndroidX.AppCompat.App.AlertDialog alert => $"{alert.Title}: {alert.Message} [{string.Join(" | ", new[] { -1, -2, -3 }.Select(alert.GetButton).Where(b => b != null).Select(b => $"{b.Text} ({IdName(b.Id)})"))}]",
            Dialog dialog => $"{dialog.GetType().FullName}: {string.Join(" | ", Texts(dialog.Window.DecorView))}",
            global::Google.Android.Material.Snackbar.BaseTransientBottomBar bar => string.Join(" | ", Texts(bar.View)),
            _ => shown.GetType().FullName,
        };

        private static System.Collections.Generic.IEnumerable<string> Texts(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            if (view is TextView text && !string.IsNullOrEmpty(text.Text))
                yield return text.Text;
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    foreach (var child in Texts(group.GetChildAt(i)))
                        yield return child;
                }
            }
        }

        /// <summary>Reads the touches; each runs on the main loop once the screen is still, the next after it.</summary>
        private static void ReadTouches()
        {
            var handler = new Handler(Looper.MainLooper);
            while (true)
            {
                var line = Console.ReadLine();
                var parts = line?.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries) ?? new[] { "quit" };
                if (parts.Length == 0)
                    continue;
                while (Clock.ElapsedMilliseconds - Interlocked.Read(ref _lastChange) < Still.TotalMilliseconds)
                    Thread.Sleep(100);
                if (parts[0] == "quit")
                    break;
                using var done = new ManualResetEventSlim();
                var until = Clock.Elapsed + ViewWait;
                void Run()
                {
                    if (Touch(parts, Clock.Elapsed >= until))
                        done.Set();
                    else
                        handler.PostDelayed(Run, 100);
                }
                handler.Post(Run);
                done.Wait();
            }
            handler.Post(Looper.MainLooper.Quit);
        }

        /// <summary>Runs one touch; false while its view is not on the screen yet (and it may still wait).</summary>
        private static bool Touch(string[] parts, bool late)
        {
            switch (parts[0])
            {
                case "back":
                    AndroidHost.PressBack();
                    return true;
                case "screen":
                    PrintScreen();
                    return true;
                case "tap" when parts.Length >= 2:
                case "type" when parts.Length >= 2:
                    var view = Find(parts[1], parts[0] == "tap" && parts.Length > 2 && int.TryParse(parts[2], out var n) ? n - 1 : 0);
                    if (view == null)
                    {
                        if (late)
                            Console.WriteLine($"[Android] no view '{parts[1]}' on the screen");
                        return late;
                    }
                    if (parts[0] == "tap")
                    {
                        while (view != null && !view.PerformClick())
                            view = view.Parent as View;
                    }
                    else if (view is TextView text)
                        text.Type(parts.Length > 2 ? parts[2] : string.Empty);
                    else
                        Console.WriteLine($"[Android] '{parts[1]}' is a {view.GetType().Name}, not a text field");
                    return true;
                default:
                    Console.WriteLine("[Android] touches: tap <view id name> [n] | type <view id name> <text> | back | screen | quit");
                    return true;
            }
        }

        /// <summary>The screen's windows, the top one first: the dialogs up, then the current activity.</summary>
        private static System.Collections.Generic.IEnumerable<View> Windows()
        {
            for (var i = HostDisplay.Dialogs.Count - 1; i >= 0; i--)
                yield return HostDisplay.Dialogs[i].Window.DecorView;
            if (AndroidHost.CurrentActivity != null)
                yield return AndroidHost.CurrentActivity.Window.DecorView;
        }

        /// <summary>The index-th view of that id name shown, the top window's first.</summary>
        private static View Find(string name, int index)
        {
            var id = ResourceTable.ResolveReference(name.Contains(':') ? "@" + name.Replace(":", ":id/") : "@id/" + name);
            return id == 0 ? null : Windows().SelectMany(window => Find(window, id)).ElementAtOrDefault(index);
        }

        private static System.Collections.Generic.IEnumerable<View> Find(View view, int id)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            if (view.Id == id)
                yield return view;
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    foreach (var found in Find(group.GetChildAt(i), id))
                        yield return found;
                }
            }
        }

        private static void PrintScreen()
        {
            Console.WriteLine($"[Screen] {AndroidHost.CurrentActivity?.GetType().FullName}, {HostDisplay.Dialogs.Count} dialog(s) up");
            foreach (var window in Windows())
                Print(window, 1);
        }

        /// <summary>The app's id name (Resource.Id), else Android's ("android:name"), else the number.</summary>
        private static string IdName(int id)
        {
            if (ResourceTable.TryGetName(id, out _, out var name))
                return name;
            var field = typeof(global::Android.Resource.Id).GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id);
            return field != null ? "android:" + field.Name.ToLowerInvariant() : "0x" + id.ToString("x");
        }

        /// <summary>A view a line (id name, type, text, visibility); what is not visible is not opened.</summary>
        private static void Print(View view, int depth)
        {
            var name = view.Id == View.NoId ? "-" : IdName(view.Id);
            var text = view is TextView textView ? (!string.IsNullOrEmpty(textView.Text) ? $" \"{textView.Text}\"" : !string.IsNullOrEmpty(textView.Hint) ? $" (hint \"{textView.Hint}\")" : string.Empty) : string.Empty;
            Console.WriteLine($"{new string(' ', depth * 2)}{name} {view.GetType().Name}{text} {view.Visibility}");
            if (view.Visibility == ViewStates.Visible && view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                    Print(group.GetChildAt(i), depth + 1);
            }
        }
    }
}
