// Stand-in for the phone's touch screen: a person's touches, one a text line, as the host program
// (stubs/AndroidHost) reads them and tests give them. Stand-in-only API:
//   HostTouches.Run(line, output, still)   waits until the screen has been still that long, then runs the
//                                          touch on the main loop (waiting up to ViewWait for its view)
//                                          and returns once it has run; false for "quit";
//   HostTouches.Describe(shown)            one line for an activity, fragment, dialog or snackbar.
// The touches reach the top window only (a dialog covers what is under it); a view is named by its id
// name, else by the text it shows ("in quotes" when it has spaces: a whole text first, then one holding it),
// a web page's link too:
//   tap <view> [n]                a tap on the n-th such view (a list's rows): the touch's down and up go to
//                                 it through its window and parents (a link in its text takes them); when
//                                 nothing takes them, its click, else its nearest parent's that takes clicks
//   type <view> [n] <text>        typing the text into the n-th such view
//   submit <view> [n]             the keyboard's action key on the n-th such field
//   back                          the back button
//   home [s]                      the home button, then the app's icon after s seconds (1): the app goes to
//                                 the background and comes back
//   link <url>                    a link tapped outside the app: Android hands it to the activity whose
//                                 intent filter takes it, else to another app
//   push <url>                    a tap on a notification of the app's push service with that link
//   screen                        the views on the screen: id name, type, text (a field's error, what a web
//                                 view loaded), visibility
//   quit                          ends
// The next line waits until the screen has been still after a touch (at most ViewWait).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Content.Res;
using Android.Views.InputMethods;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class HostTouches
    {
        /// <summary>A touch waits for its view this long.</summary>
        public static TimeSpan ViewWait { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>Posts the touches to the main loop; its work outlives the app's process (AndroidHost.EndProcess).</summary>
        internal static readonly object Screen = new object();

        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        private static long _lastChange;

        /// <summary>Each screen, dialog or snackbar that comes up (AndroidHost, HostDisplay).</summary>
        internal static void Changed() => Interlocked.Exchange(ref _lastChange, Clock.ElapsedMilliseconds);

        /// <summary>Runs one touch line from a thread other than the main one; false when it is "quit".</summary>
        public static bool Run(string line, TextWriter output, TimeSpan still)
        {
            var parts = Parse(line?.Trim() ?? "quit");
            if (parts[0].Length == 0)
                return true;
            // A screen that keeps changing (an animation that runs on) holds a touch back no longer than a view is waited for.
            var since = Clock.Elapsed;
            while (Clock.ElapsedMilliseconds - Interlocked.Read(ref _lastChange) < still.TotalMilliseconds && Clock.Elapsed - since < ViewWait)
                Thread.Sleep(50);
            if (parts[0] == "quit")
                return false;
            using var done = new ManualResetEventSlim();
            var until = Clock.Elapsed + ViewWait;
            void Touch()
            {
                if (!Run(parts, Clock.Elapsed >= until, output))
                    Looper.MainLooper.Post(Touch, 100, Screen);
                else
                {
                    // A touch is a change the next line waits out; it is shown as it runs, as a device's "show taps".
                    if (parts[0] != "screen")
                    {
                        output.WriteLine($"[Android] touch: {line.Trim()}");
                        Changed();
                    }
                    done.Set();
                }
            }
            Looper.MainLooper.Post(Touch, 0, Screen);
            if (!done.Wait(ViewWait + TimeSpan.FromSeconds(30)))
                throw new TimeoutException($"the main loop did not run '{line}'");
            return true;
        }

        /// <summary>The touch, the view (its id name, or a text in quotes) and the rest of the line.</summary>
        private static string[] Parse(string line)
        {
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var after = words.Length > 1 ? words[1].TrimStart() : string.Empty;
            var end = after.StartsWith('"') ? after.IndexOf('"', 1) : -1;
            if (end > 0)
                return new[] { words.ElementAtOrDefault(0) ?? string.Empty, after.Substring(1, end - 1), after.Substring(end + 1).Trim() };
            var rest = after.Split(' ', 2);
            return new[] { words.ElementAtOrDefault(0) ?? string.Empty, rest[0], rest.Length > 1 ? rest[1] : string.Empty };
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
                case "home":
                    AndroidHost.PressHome(double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds) ? seconds : 1);
                    return true;
                case "link" when parts[1].Length > 0:
                    AndroidHost.OpenLink(parts[1]);
                    return true;
                case "push" when parts[1].Length > 0:
                    AndroidHost.TapNotification(parts[1]);
                    return true;
                case "screen":
                    PrintScreen(output);
                    return true;
                case "tap" when parts[1].Length > 0:
                case "type" when parts[1].Length > 0:
                case "submit" when parts[1].Length > 0:
                    // type's n comes before its text: "type name 2 text"; a lone number is the text.
                    var nth = parts[2].Split(' ', 2);
                    var typedNth = parts[0] == "type" && nth.Length > 1 && int.TryParse(nth[0], out _);
                    var n = parts[0] != "type" && int.TryParse(parts[2], out var number) ? number : typedNth ? int.Parse(nth[0]) : 1;
                    var (view, at) = Find(parts[1], n - 1);
                    if (view == null)
                    {
                        if (late)
                            output.WriteLine($"[Android] no view '{parts[1]}' on the screen");
                        return late;
                    }
                    if (parts[0] == "tap" && view is global::Android.Webkit.WebView web)
                        web.TapLink(parts[1]);
                    else if (parts[0] == "tap")
                        Tap(view, at < 0 ? 0 : at + parts[1].Length / 2);
                    else if (view is not TextView text)
                        output.WriteLine($"[Android] '{parts[1]}' is a {view.GetType().Name}, not a text field");
                    else if (parts[0] == "type")
                        text.Type(typedNth ? nth[1] : parts[2]);
                    else
                        text.OnEditorAction(text.ImeOptions != ImeAction.Unspecified ? text.ImeOptions : ImeAction.Done);
                    return true;
                default:
                    output.WriteLine("[Android] touches: tap <view> [n] | type <view> [n] <text> | submit <view> [n] | back | home [s] | link <url> | push <url> | screen | quit");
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

        /// <summary>
        /// The index-th view shown in the top window with that id name, else showing that text (a whole text
        /// first, then one holding it) with where the text starts in it (-1 for an id).
        /// </summary>
        private static (View view, int at) Find(string name, int index)
        {
            var id = name.Contains(' ') ? 0 : ResourceTable.ResolveReference(name.Contains(':') ? "@" + name.Replace(":", ":id/") : "@id/" + name);
            var views = Windows().Take(1).SelectMany(Shown).ToList();
            if (id != 0)
                return (views.Where(v => v.Id == id).ElementAtOrDefault(index), -1);
            var texts = views.OfType<TextView>().Select(v => (view: (View)v, text: !string.IsNullOrEmpty(v.Text) ? v.Text : v.Hint ?? string.Empty))
                .Concat(views.OfType<global::Android.Webkit.WebView>().SelectMany(w => w.Links.Select(l => (view: (View)w, text: l.Text)))).ToList();
            return texts.Where(t => t.text == name).Concat(texts.Where(t => t.text != name && t.text.Contains(name, StringComparison.Ordinal)))
                .Select(t => (t.view, t.text.IndexOf(name, StringComparison.Ordinal))).ElementAtOrDefault(index);
        }

        /// <summary>The visible views of a window, in order.</summary>
        private static IEnumerable<View> Shown(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    foreach (var shown in Shown(group.GetChildAt(i)))
                        yield return shown;
                }
            }
        }

        /// <summary>
        /// A finger's down and up on the view (at that character of its text) through the top window, as a
        /// touch goes; when nothing takes them, the view's click, else its nearest parent's that takes clicks.
        /// </summary>
        private static void Tap(View view, int offset)
        {
            var (x, y) = (0f, 0f);
            if (view is TextView text && offset > 0)
            {
                var layout = text.Layout;
                x = text.TotalPaddingLeft - text.ScrollX + layout.GetPrimaryHorizontal(offset) + 1;
                y = text.TotalPaddingTop - text.ScrollY + layout.GetLineTop(layout.GetLineForOffset(offset)) + 1;
            }
            var location = new int[2];
            view.GetLocationOnScreen(location);
            var down = Environment.TickCount64;
            var handled = false;
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                var touch = MotionEvent.Obtain(down, Environment.TickCount64, action, x, y, MetaKeyStates.None);
                touch.Target = view;
                (touch.RawX, touch.RawY) = (location[0] + x, location[1] + y);
                handled = HostDisplay.Dialogs.Count > 0
                    ? HostDisplay.Dialogs[HostDisplay.Dialogs.Count - 1].Window.Callback.DispatchTouchEvent(touch)
                    : AndroidHost.CurrentActivity?.DispatchTouchEvent(touch) ?? false;
            }
            while (!handled && view != null)
            {
                handled = (view.Clickable || view.HasOnClickListeners) && view.PerformClick();
                view = view.Parent as View;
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

        /// <summary>The text a web page shows: its HTML without head, styles and scripts, tags dropped, on one line.</summary>
        private static string PageText(string html) => Regex.Replace(global::Android.Text.Html.FromHtml(
            Regex.Replace(html, @"<(head|style|script)\b.*?</\1\s*>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase), 0).ToString(), @"\s+", " ").Trim();

        /// <summary>A view a line (id name, type, text, visibility); what is not visible is not opened.</summary>
        private static void Print(View view, int depth, TextWriter output)
        {
            var name = view.Id == View.NoId ? "-" : IdName(view.Id);
            var text = view switch
            {
                TextView textView => !string.IsNullOrEmpty(textView.Text) ? $" \"{textView.Text}\"" : !string.IsNullOrEmpty(textView.Hint) ? $" (hint \"{textView.Hint}\")" : string.Empty,
                global::Google.Android.Material.TextField.TextInputLayout layout when !string.IsNullOrEmpty(layout.Error) => $" (error \"{layout.Error}\")",
                global::Android.Webkit.WebView web when web.Url?.StartsWith("data:") == false => $" (url \"{web.Url}\"{(web.LoadedData != null ? $" html \"{PageText(web.LoadedData)}\"" : null)})",
                global::Android.Webkit.WebView web when web.LoadedData != null => $" (html \"{PageText(web.LoadedData)}\")",
                _ => string.Empty,
            };
            output.WriteLine($"{new string(' ', depth * 2)}{name} {view.GetType().Name}{text} {view.Visibility}");
            if (view.Visibility == ViewStates.Visible && view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                    Print(group.GetChildAt(i), depth + 1, output);
            }
        }
    }
}
