// Stand-in for the phone's touch screen: a person's touches, one a text line, as the host program
// (stubs/AndroidHost) reads them and tests give them. Stand-in-only API:
//   HostTouches.Run(line, output, still)   waits until the screen has been still that long, then runs the
//                                          touch on the main loop (waiting up to ViewWait for its view)
//                                          and returns once it has run; false for "quit";
//   HostTouches.Describe(shown)            one line for an activity, fragment, dialog or snackbar.
// The touches:
//   tap <view id name> [n]        a tap on the view, the n-th of that id on the screen (a list's rows): its
//                                 click if it takes clicks, else its nearest parent's that does, as a touch goes
//   type <view id name> <text>    typing the text into the view
//   back                          the back button
//   screen                        the views on the screen: id name, type, text, visibility
//   quit                          ends
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class HostTouches
    {
        /// <summary>A touch waits for its view this long.</summary>
        public static TimeSpan ViewWait { get; set; } = TimeSpan.FromSeconds(10);

        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        private static long _lastChange;

        /// <summary>Each screen, dialog or snackbar that comes up (AndroidHost, HostDisplay).</summary>
        internal static void Changed() => Interlocked.Exchange(ref _lastChange, Clock.ElapsedMilliseconds);

        /// <summary>Runs one touch line from a thread other than the main one; false when it is "quit".</summary>
        public static bool Run(string line, TextWriter output, TimeSpan still)
        {
            var parts = line?.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries) ?? new[] { "quit" };
            if (parts.Length == 0)
                return true;
            while (Clock.ElapsedMilliseconds - Interlocked.Read(ref _lastChange) < still.TotalMilliseconds)
                Thread.Sleep(50);
            if (parts[0] == "quit")
                return false;
            using var done = new ManualResetEventSlim();
            var handler = new Handler(Looper.MainLooper);
            var until = Clock.Elapsed + ViewWait;
            void Touch()
            {
                if (Run(parts, Clock.Elapsed >= until, output))
                    done.Set();
                else
                    handler.PostDelayed(Touch, 100);
            }
            handler.Post(Touch);
            if (!done.Wait(ViewWait + TimeSpan.FromSeconds(30)))
                throw new TimeoutException($"the main loop did not run '{line}'");
            return true;
        }

        public static string Describe(Java.Lang.Object shown) => shown switch
        {
            global::AndroidX.Fragment.App.Fragment fragment => $"{fragment.GetType().FullName} in {fragment.Activity?.GetType().Name}",
            global::AndroidX.AppCompat.App.AlertDialog alert => $"{alert.Title}: {alert.Message} [{string.Join(" | ", new[] { -1, -2, -3 }.Select(alert.GetButton).Where(b => b != null).Select(b => $"{b.Text} ({IdName(b.Id)})"))}]",
            Dialog dialog => $"{dialog.GetType().FullName}: {string.Join(" | ", Texts(dialog.Window.DecorView))}",
            global::Google.Android.Material.Snackbar.BaseTransientBottomBar bar => string.Join(" | ", Texts(bar.View)),
            _ => shown.GetType().FullName,
        };

        private static IEnumerable<string> Texts(View view)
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

        /// <summary>Runs one touch on the main loop; false while its view is not on the screen yet (and it may still wait).</summary>
        private static bool Run(string[] parts, bool late, TextWriter output)
        {
            switch (parts[0])
            {
                case "back":
                    AndroidHost.PressBack();
                    return true;
                case "screen":
                    PrintScreen(output);
                    return true;
                case "tap" when parts.Length >= 2:
                case "type" when parts.Length >= 2:
                    var view = Find(parts[1], parts[0] == "tap" && parts.Length > 2 && int.TryParse(parts[2], out var n) ? n - 1 : 0);
                    if (view == null)
                    {
                        if (late)
                            output.WriteLine($"[Android] no view '{parts[1]}' on the screen");
                        return late;
                    }
                    if (parts[0] == "tap")
                    {
                        while (view != null && !((view.Clickable || view.HasOnClickListeners) && view.PerformClick()))
                            view = view.Parent as View;
                    }
                    else if (view is TextView text)
                        text.Type(parts.Length > 2 ? parts[2] : string.Empty);
                    else
                        output.WriteLine($"[Android] '{parts[1]}' is a {view.GetType().Name}, not a text field");
                    return true;
                default:
                    output.WriteLine("[Android] touches: tap <view id name> [n] | type <view id name> <text> | back | screen | quit");
                    return true;
            }
        }

        /// <summary>The screen's windows, the top one first: the dialogs up, then the current activity.</summary>
        private static IEnumerable<View> Windows()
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

        private static IEnumerable<View> Find(View view, int id)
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

        private static void PrintScreen(TextWriter output)
        {
            output.WriteLine($"[Screen] {AndroidHost.CurrentActivity?.GetType().FullName}, {HostDisplay.Dialogs.Count} dialog(s) up");
            foreach (var window in Windows())
                Print(window, 1, output);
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
        private static void Print(View view, int depth, TextWriter output)
        {
            var name = view.Id == View.NoId ? "-" : IdName(view.Id);
            var text = view is TextView textView ? (!string.IsNullOrEmpty(textView.Text) ? $" \"{textView.Text}\"" : !string.IsNullOrEmpty(textView.Hint) ? $" (hint \"{textView.Hint}\")" : string.Empty) : string.Empty;
            output.WriteLine($"{new string(' ', depth * 2)}{name} {view.GetType().Name}{text} {view.Visibility}");
            if (view.Visibility == ViewStates.Visible && view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                    Print(group.GetChildAt(i), depth + 1, output);
            }
        }
    }
}
