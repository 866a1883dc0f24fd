using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Lanmerio.Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Tests.Start
{
    /// <summary>
    /// The app started once as stubs/AndroidHost starts it: the backend stand-in on a free loopback port,
    /// LANMERIO_BACKEND_URL and a fresh LANMERIO_DATA_DIR set first, HOME under the app data folder, then
    /// App.OnCreate (StartApplication) and StartActivity (LaunchMain) on a main thread that runs the main loop.
    /// (After: once test controls were sent to the backend.) When the app restarts itself, Android
    /// starts it again on the same main loop (AndroidHost.EndProcess), so the test goes on.
    /// </summary>
    public sealed class StartedApp : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private static readonly string[] Variables = { "LANMERIO_BACKEND_URL", "LANMERIO_DATA_DIR", "HOME" };

        private readonly Dictionary<string, string> _savedVariables = Variables.ToDictionary(v => v, Environment.GetEnvironmentVariable);
        private readonly List<Java.Lang.Object> _navigated = new();
        private readonly List<string> _shown = new();
        private readonly Thread _main;
        private Exception _crash;

        public WebApplication Backend { get; }

        public StartedApp() : this(Array.Empty<string>())
        {
        }

        private StartedApp(string[] backendControls, string dataDir = null)
        {
            Environment.SetEnvironmentVariable("LANMERIO_DATA_DIR", dataDir ?? Path.Combine(Path.GetTempPath(), "lanmerio-start-" + Guid.NewGuid().ToString("N")));
            Backend = BackendHost.Start("http://127.0.0.1:0");
            foreach (var control in backendControls)
                Control(control);
            Environment.SetEnvironmentVariable("LANMERIO_BACKEND_URL", BackendHost.Addresses(Backend).First().TrimEnd('/'));
            var home = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "home");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            ForgetLoadedStorage();

            Assembly.Load("Lanmerio.Android");
            AndroidHost.Navigated += OnNavigated;
            HostDisplay.Shown += OnShown;
            using var launched = new ManualResetEventSlim();
            _main = new Thread(() =>
            {
                try
                {
                    AndroidHost.StartApplication();
                    // A new process resolves the app's static analytics from its own container; an earlier
                    // test's app would leave them holding its services (its e-commerce context, not started).
                    typeof(Lanmerio.Common.Analytics.AppAnalytics).TypeInitializer.Invoke(null, null);
                    AndroidHost.LaunchMain();
                    launched.Set();
                    Looper.Loop();
                }
                catch (Exception e)
                {
                    _crash = e;
                }
                finally
                {
                    launched.Set();
                    Signal();
                }
            }) { IsBackground = true, Name = "main" };
            _main.Start();
            launched.Wait(Timeout);
            ThrowIfStopped();
        }

        /// <summary>The activities and fragments resumed so far, in order.</summary>
        public IReadOnlyList<Java.Lang.Object> Navigated
        {
            get
            {
                lock (_navigated)
                    return _navigated.ToList();
            }
        }

        /// <summary>The dialogs and snackbars shown so far, a line each as the host program prints them.</summary>
        public IReadOnlyList<string> Shown
        {
            get
            {
                lock (_shown)
                    return _shown.ToList();
            }
        }

        /// <summary>
        /// Runs touches as the host program reads them (tap, type, back, screen: HostTouches), each once the
        /// screen has been still a moment; "{pin}" is the last PIN the backend sent to the known account. Returns what they printed.
        /// </summary>
        public string Touch(params string[] lines)
        {
            var output = new StringWriter();
            foreach (var line in lines)
            {
                ThrowIfStopped();
                HostTouches.Run(line.Contains("{pin}") ? line.Replace("{pin}", Pin("79990000001")) : line, output, TimeSpan.FromMilliseconds(1000));
            }
            ThrowIfStopped();
            return output.ToString();
        }

        /// <summary>Signs in as the backend's known account and reaches the main tabs, as ../shared/tools/signin.txt does.</summary>
        public void SignIn()
        {
            Touch("tap auth_or_register_sign_button", "type inputEditText 9990000001", "tap getPinButton", "type et_pin_entry {pin}");
            WaitForText("close_button");
            Touch("tap close_button");
            WaitForText("cancelButton");
            Touch("tap cancelButton");
        }

        /// <summary>
        /// Signs in, then closes home's onboarding story and its card tour as a person does: they come one after
        /// the other, in either order.
        /// </summary>
        public void SignInPastTheTour()
        {
            SignIn();
            PastTheTour();
        }

        /// <summary>Closes home's onboarding story and its card tour, in whichever order they come; returns the screens read on the way.</summary>
        public string PastTheTour()
        {
            var seen = new StringWriter();
            bool onboardingClosed = false, tourClosed = false;
            var end = DateTime.UtcNow + Timeout;
            while (!(onboardingClosed && tourClosed) && DateTime.UtcNow < end)
            {
                var screen = Touch("screen");
                seen.Write(screen);
                if (screen.Contains("tooltip_skip"))
                    tourClosed = Touch("tap tooltip_skip") != null;
                else if (screen.Contains("onboardings_button"))
                    onboardingClosed = Touch("tap onboardings_button") != null;
                else
                    Thread.Sleep(200);
            }
            return seen.ToString();
        }

        /// <summary>The screen ("screen" touch) once it shows the text, or after <see cref="Timeout"/>.</summary>
        public string WaitForText(string text)
        {
            var end = DateTime.UtcNow + Timeout;
            while (true)
            {
                var screen = Touch("screen");
                if (screen.Contains(text) || DateTime.UtcNow > end)
                    return screen;
                Thread.Sleep(200);
            }
        }

        /// <summary>The last PIN the backend sent to the phone by SMS, once it has sent one (else "0000").</summary>
        public string Pin(string phone)
        {
            using var client = new System.Net.Http.HttpClient();
            var end = DateTime.UtcNow + Timeout;
            while (true)
            {
                var answer = client.GetAsync(BackendHost.Addresses(Backend).First().TrimEnd('/') + "/_test/pin/" + phone).GetAwaiter().GetResult();
                if (answer.IsSuccessStatusCode)
                    return (string)Newtonsoft.Json.Linq.JObject.Parse(answer.Content.ReadAsStringAsync().GetAwaiter().GetResult())["pin"];
                if (DateTime.UtcNow > end)
                    return "0000";
                Thread.Sleep(200);
            }
        }

        /// <summary>The app started once these test controls were sent to the backend (stubs/Backend/README.md).</summary>
        public static StartedApp After(params string[] backendControls) => new(backendControls);

        /// <summary>The app (and its backend) started again on the data folder an earlier start left.</summary>
        public static StartedApp Again(string dataDir) => new(Array.Empty<string>(), dataDir);

        /// <summary>Sends a test control to the backend (stubs/Backend/README.md), e.g. "/_test/maintenance/4".</summary>
        public void Control(string path)
        {
            using var client = new System.Net.Http.HttpClient();
            client.PostAsync(BackendHost.Addresses(Backend).First().TrimEnd('/') + path, null).GetAwaiter().GetResult().EnsureSuccessStatusCode();
        }

        /// <summary>Waits (up to <see cref="Timeout"/>) for a screen of that type name to be resumed.</summary>
        public T WaitForScreen<T>(string typeName) where T : Java.Lang.Object
        {
            var end = DateTime.UtcNow + Timeout;
            lock (_navigated)
            {
                while (true)
                {
                    ThrowIfStopped();
                    var screen = _navigated.OfType<T>().FirstOrDefault(s => s.GetType().FullName == typeName);
                    var left = end - DateTime.UtcNow;
                    if (screen != null || left <= TimeSpan.Zero)
                        return screen;
                    Monitor.Wait(_navigated, left);
                }
            }
        }

        /// <summary>Runs the function on the main loop and returns its result.</summary>
        public T OnMain<T>(Func<T> function)
        {
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            if (!done.Wait(Timeout))
                ThrowIfStopped();
            if (error != null)
                throw new InvalidOperationException("failed on the main loop", error);
            return result;
        }

        private void OnNavigated(Java.Lang.Object screen)
        {
            lock (_navigated)
                _navigated.Add(screen);
            Signal();
        }

        private void OnShown(Java.Lang.Object shown)
        {
            lock (_shown)
                _shown.Add(HostTouches.Describe(shown));
        }

        private void Signal()
        {
            lock (_navigated)
                Monitor.PulseAll(_navigated);
        }

        private void ThrowIfStopped()
        {
            if (_crash != null)
                throw new InvalidOperationException("the app has stopped", _crash);
            if (!_main.IsAlive)
                throw new InvalidOperationException("the main loop has ended");
        }

        /// <summary>
        /// Preferences and the Akavache caches of the stand-ins read their files once per process; other
        /// tests may have loaded them from their own folder. Forgetting them makes the app read (and the
        /// tests after it read again) the folder LANMERIO_DATA_DIR names now.
        /// </summary>
        private static void ForgetLoadedStorage()
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(Microsoft.Maui.Storage.Preferences).GetField("_store", flags).SetValue(null, null);
            typeof(Akavache.BlobCache).GetField("_localMachine", flags).SetValue(null, null);
            typeof(Akavache.BlobCache).GetField("_secure", flags).SetValue(null, null);
        }

        public void Dispose()
        {
            AndroidHost.Navigated -= OnNavigated;
            HostDisplay.Shown -= OnShown;
            if (_main.IsAlive)
            {
                Looper.MainLooper.Quit();
                _main.Join(Timeout);
            }
            // Back to the plain unit-test state: MainThread runs work inline, storage comes from the
            // folders the other tests set.
            MainThread.MainContext = null;
            foreach (var variable in _savedVariables)
                Environment.SetEnvironmentVariable(variable.Key, variable.Value);
            ForgetLoadedStorage();
            Backend.StopAsync().GetAwaiter().GetResult();
            ((IAsyncDisposable)Backend).DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
