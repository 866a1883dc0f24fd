/*
 * Each test gets a freshly started app and checks the start from outside. The first test checks
 * that a first start reaches sign-in with the backend seed's feedback contacts and default store,
 * and that one tap opens login. The second checks that the DryIoc container built at start
 * validates, apart from a narrow set of known argument-taking registrations. The third checks that
 * the inflated login layout has each view LoginFragment looks up, with the type it is cast to.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using DryIoc;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom;
using Lanmerio.Tests.Core;
using Newtonsoft.Json.Linq;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Tests.Start
{
    /// <summary>The app started as the host starts it, its container and its layouts.</summary>
    [Collection(AppCollection.Name)]
    public sealed class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test has its own app, backend and
        /// temporary data folder, all ended in Dispose.
        /// </summary>
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void FirstStartReachesTheSignInScreenWithTheBackendsValuesAndOneTapOpensLogin()
        {
            // WaitForScreen returns null after the timeout instead of throwing, so the assert
            // below can list every screen resumed so far.
            var first = _app.WaitForScreen<Fragment>("Lanmerio.Android.Authorization.AuthOrRegisterFragment");
            Assert.True(first != null, "no AuthOrRegisterFragment; shown: " + string.Join(", ", _app.Navigated.Select(s => s.GetType().Name)));
            // Navigated keeps resume order, so index 0 must be the launched StartActivity, the
            // splash.
            Assert.Equal("Lanmerio.Android.StartActivity", _app.Navigated[0].GetType().FullName);
            // The fragment's activity is read through OnMain, which runs on the main loop and
            // wraps any failure in InvalidOperationException.
            Assert.Equal("LoginActivity", _app.OnMain(() => first.Activity.GetType().Name));

            // What the splash waited for came from the backend stand-in's seed.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            var config = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IAdminContext>().AppConfig;
            Assert.Equal((string)seed["appConfig"]["feedback_phone_number"], config.FeedbackConfig.PhoneNumber);
            Assert.Equal((string)seed["appConfig"]["feedback_email"], config.FeedbackConfig.Email);
            // The expected store is the shop marked default inside the region marked default; for
            // a default region with id 2, only a shop with region_id 2 and default true matches.
            // First throws if the seed has none.
            var region = (int)seed["regions"].First(r => (bool)r["default"])["id"];
            var shop = seed["shops"].First(s => (int)s["region_id"] == region && (bool)s["default"]);
            // ActiveStore?.Name gives null when no store is active, so that case fails as a
            // mismatch rather than a NullReferenceException.
            Assert.Equal((string)shop["name"], DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IEcomContext>().ActiveStore?.Name);

            // The click is made on the main loop, the thread that owns the views; the button id is
            // resolved from its resource name.
            _app.OnMain(() => first.View.FindViewById<Button>(ResourceTable.ResolveReference("@id/auth_or_register_sign_button")).PerformClick());
            var login = _app.WaitForScreen<Fragment>("Lanmerio.Android.Authorization.Login.LoginFragment");
            Assert.True(login != null, "no LoginFragment after the tap; shown: " + string.Join(", ", _app.Navigated.Select(s => s.GetType().Name)));
            Assert.Equal("LoginActivity", _app.OnMain(() => login.Activity.GetType().Name));
        }

        [Fact]
        public void TheContainerAppOnCreateBuildsValidates()
        {
            // The container is only read once StartActivity has resumed, after StartApplication
            // has built it.
            Assert.NotNull(_app.WaitForScreen<Activity>("Lanmerio.Android.StartActivity"));
            // Validate returns each registration that failed to resolve, paired with its
            // exception.
            var errors = ((Container)DI.ResolverBecauseConstructorInjectionIsNotPossible).Validate();

            // The view models ViewModelRegistry registers (every one of Common) are got by their screens with
            // their arguments (a parameter, a callback, the model of a list item): Validate, which checks each
            // registration alone, reports those arguments; only such a direct argument is let pass.
            // DependencyRegistry registers every fragment (also keyed by its name); these three the code
            // creates itself with the view model it made (StoresFilterFragment, PickYourRegionFragment:
            // new X(_ => viewModel)).
            var createdByTheCode = new[]
            {
                "Lanmerio.Android.Profile.Stores.RegionsBottomSheet",
                "Lanmerio.Android.Profile.Stores.StoresFilterServicesBottomSheet",
                "Lanmerio.Android.Pilot.RegionsBottomSheetFragment",
            };
            var left = errors.Where(e =>
            {
                // A fragment can be registered by type or keyed by its full name, so both the
                // service type and the key are compared; the key is null when unkeyed.
                if (createdByTheCode.Contains(e.Key.ServiceType.FullName) || createdByTheCode.Contains(e.Key.ServiceKey?.ToString()))
                    return false;
                var lines = e.Value.Message.Split('\n');
                // Only one case is let pass: a two-line message, for a ViewModel type from
                // ViewModelRegistry's assembly, whose second line ends with " of " and that view
                // model's full type. Any other shape stays a failure.
                return !(lines.Length == 2 && e.Key.ServiceType.Name.EndsWith("ViewModel", StringComparison.Ordinal)
                    && e.Key.ServiceType.Assembly == typeof(ViewModelRegistry).Assembly
                    && lines[1].EndsWith(" of " + e.Key.ServiceType, StringComparison.Ordinal));
            }).ToList();
            // The failure message lists each remaining registration with its error, one per line.
            Assert.True(left.Count == 0, string.Join(Environment.NewLine, left.Select(e => $"{e.Key}: {e.Value.Message}")));
        }

        [Fact]
        public void TheInflatedLoginLayoutHasTheViewsLoginFragmentLooksUp()
        {
            var views = _app.OnMain(() =>
            {
                // Inflated with no parent, so the layout is built on its own, outside any
                // fragment.
                var root = LayoutInflater.From(Application.Context).Inflate(ResourceTable.ResolveReference("@layout/fragment_login"), null);
                // FindViewById gives null for an id the layout lacks, and IsAssignableFrom fails
                // on null, so a missing view fails the same way as a wrong type.
                return new[]
                {
                    "loginByCardBarcode", "safeArea", "emailPhoneSwitch", "phoneGroup", "emailGroup", "loginByPhoneButton",
                    "loginByEmailButton", "phoneLabel", "phoneInputLayout", "getPinButton", "phoneDescriptionLabel",
                    "emailInputLayout", "emailInput", "passwordInputLayout", "passwordInput", "loginButton",
                    "resetPasswordButton", "emailDescriptionLabel",
                }.ToDictionary(id => id, id => root.FindViewById<View>(ResourceTable.ResolveReference("@id/" + id)));
            });

            // The types LoginFragment.OnViewCreated casts each one to.
            Assert.IsAssignableFrom<LinearLayout>(views["loginByCardBarcode"]);
            Assert.IsAssignableFrom<FrameLayout>(views["safeArea"]);
            Assert.IsAssignableFrom<LinearLayout>(views["emailPhoneSwitch"]);
            Assert.IsAssignableFrom<AndroidX.ConstraintLayout.Widget.Group>(views["phoneGroup"]);
            Assert.IsAssignableFrom<AndroidX.ConstraintLayout.Widget.Group>(views["emailGroup"]);
            Assert.IsAssignableFrom<Google.Android.Material.Button.MaterialButton>(views["loginByPhoneButton"]);
            Assert.IsAssignableFrom<Google.Android.Material.Button.MaterialButton>(views["loginByEmailButton"]);
            Assert.IsAssignableFrom<TextView>(views["phoneLabel"]);
            // phoneInputLayout is checked as BoldInputEditText, not as a TextInputLayout like the
            // email and password layouts.
            Assert.IsAssignableFrom<Lanmerio.Android.Controls.BoldInputEditText>(views["phoneInputLayout"]);
            Assert.IsAssignableFrom<Google.Android.Material.Button.MaterialButton>(views["getPinButton"]);
            Assert.IsAssignableFrom<TextView>(views["phoneDescriptionLabel"]);
            Assert.IsAssignableFrom<Google.Android.Material.TextField.TextInputLayout>(views["emailInputLayout"]);
            Assert.IsAssignableFrom<Google.Android.Material.TextField.TextInputEditText>(views["emailInput"]);
            Assert.IsAssignableFrom<Google.Android.Material.TextField.TextInputLayout>(views["passwordInputLayout"]);
            Assert.IsAssignableFrom<Google.Android.Material.TextField.TextInputEditText>(views["passwordInput"]);
            Assert.IsAssignableFrom<Google.Android.Material.Button.MaterialButton>(views["loginButton"]);
            Assert.IsAssignableFrom<AndroidX.AppCompat.Widget.AppCompatButton>(views["resetPasswordButton"]);
            Assert.IsAssignableFrom<TextView>(views["emailDescriptionLabel"]);
        }
    }
}
