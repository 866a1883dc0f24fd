/*
 * Builds the app's real DryIoc container through Setup.DIContainer, passing a callback that
 * registers recorders and fixed answers for the platform services. The static constructor runs
 * once per process before the first instance is made. It points the data directory and HOME at a
 * fresh temp folder. Each TestApp owns its own backend and recorders and registers them as
 * singletons, so a test reads the same objects that the app code writes into. WithStore and
 * WithAppConfig set backend routes and then run the matching startup step. Environment variables
 * are process-wide, so tests that use TestApp share the AppCollection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using Lanmerio.Common;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AppConfigError;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.SafeEntrance.Enums;
using Lanmerio.Common.SafeEntrance.Managers;
using Lanmerio.Common.Vpn;
using Xunit;

namespace Lanmerio.Tests.Core
{
    /// <summary>
    /// The app's container built as App.OnCreate builds it (Setup.DIContainer), with hand-written
    /// stand-ins for the platform services the Android head registers; the backend is answered by
    /// <see cref="Backend"/>. DI and Preferences are process-wide, so the tests using it run one at a time.
    /// </summary>
    internal sealed class TestApp
    {
        /// <summary>
        /// Runs once, before the first TestApp is made. The GUID folder name gives each test run
        /// its own directory, so files from an earlier run are never read back.
        /// </summary>
        static TestApp()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "lanmerio-tests-" + Guid.NewGuid().ToString("N"));
            System.Environment.SetEnvironmentVariable("LANMERIO_DATA_DIR", dataDir);
            // LogService writes into the documents folder, which a phone always has; a bare Linux
            // home may lack it, and then GetFolderPath gives "" and every log write fails.
            Directory.CreateDirectory(Path.Combine(dataDir, "Documents"));
            // HOME is set to the same temp folder that holds the Documents directory created
            // above, so lookups of the home folder resolve inside it.
            System.Environment.SetEnvironmentVariable("HOME", dataDir);
        }

        /// <summary>
        /// Each property is created once per TestApp. The registrations below return these exact
        /// instances, so assertions see what the app recorded.
        /// </summary>
        public FakeBackend Backend { get; } = new FakeBackend();
        public RecordingMessages Messages { get; } = new RecordingMessages();
        public RecordingNavigation Navigation { get; } = new RecordingNavigation();
        public CountingRestart Restart { get; } = new CountingRestart();
        public RecordingModifications Modifications { get; } = new RecordingModifications();
        public Container Container { get; }

        public TestApp()
        {
            // Setup.DIContainer receives the registrations below as a callback. Each
            // RegisterDelegate returns the matching property of this TestApp instead of making a
            // new object.
            Container = Setup.DIContainer(r =>
            {
                r.RegisterDelegate<IHttpMessageHandler>(_ => Backend, Reuse.Singleton);
                r.RegisterDelegate<IInfoMessageService>(_ => Messages, Reuse.Singleton);
                r.RegisterDelegate<INavigationService>(_ => Navigation, Reuse.Singleton);
                r.RegisterDelegate<IRestartService>(_ => Restart, Reuse.Singleton);
                r.Register<IDeviceService, TestDevice>(Reuse.Singleton);
                r.Register<IBiometryManager, NoBiometry>(Reuse.Singleton);
                r.Register<ICurrentStoreSelectDialog, AgreeingStoreDialog>(Reuse.Singleton);
                r.RegisterDelegate<IModificationsDialogService>(_ => Modifications, Reuse.Singleton);
                // The same class is registered for two interfaces in two separate Register calls.
                // The class holds no state, so whether they share an instance makes no difference.
                r.Register<IWaitListDialogService, AgreeingStoreDialog>(Reuse.Singleton);
                r.Register<ILoginManager, GuestLogin>(Reuse.Singleton);
                // RegisterMany makes one singleton registration that serves each analytics
                // interface SilentAnalytics implements.
                r.RegisterMany<SilentAnalytics>(Reuse.Singleton);
            });
        }

        /// <summary>
        /// Resolution goes straight to the container, so each type follows the reuse it was
        /// registered with.
        /// </summary>
        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>Answers the regions and shops the way the store stand-in's seed does and lets the
        /// e-commerce context pick its default store, as the app does at its start.</summary>
        public async Task<TestApp> WithStore()
        {
            // Routes match any URL that contains these parts. Initialize must report success,
            // otherwise the assertion fails the calling test here.
            Backend.Answer("/regions", HttpStatusCode.OK, TestData.RegionsJson);
            Backend.Answer("/shops", HttpStatusCode.OK, TestData.ShopsJson);
            Assert.True((await Resolve<IEcomContext>().Initialize()).IsSuccess);
            return this;
        }

        /// <summary>Fetches the app config, as the app does at its start, answered with the given JSON.</summary>
        public async Task<TestApp> WithAppConfig(string json = "{}")
        {
            // The device key is answered before the config is fetched. The default JSON "{}"
            // yields a config with no fields set. A failed sync fails the test here instead of
            // later.
            Backend.Answer("/udid", HttpStatusCode.OK, "{\"key\":\"device-key\"}");
            Backend.Answer("/app-config", HttpStatusCode.OK, json);
            var result = await Resolve<IAdminContext>().SyncAppConfig();
            Assert.True(result.IsSuccess);
            return this;
        }

    }

    /// <summary>
    /// Every test class marked with this collection name shares one xUnit collection. xUnit runs
    /// the tests of one collection one after another, which keeps their use of process-wide state
    /// apart.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class AppCollection
    {
        /// <summary>
        /// The Collection attributes refer to this constant, so every class names the same
        /// collection.
        /// </summary>
        public const string Name = "Lanmerio app container";
    }

    /// <summary>The backend: answers each request from the routes set by the test, else 200 "{}".</summary>
    internal sealed class FakeBackend : IHttpMessageHandler
    {
        /// <summary>
        /// Holds the routes newest first, because each Answer inserts at index 0.
        /// </summary>
        private readonly List<(string PathPart, Func<HttpRequestMessage, Task<HttpResponseMessage>> Answer)> _routes = new();

        /// <summary>
        /// Each entry is the method and the absolute URI. The list is locked when written, because
        /// requests can arrive from several threads.
        /// </summary>
        public List<string> Requests { get; } = new();

        /// <summary>
        /// A later Answer for the same part shadows the earlier one, since SendAsync takes the
        /// first match. For example, answering "/catalog" after "/catalog/order-fields" would catch
        /// both URLs.
        /// </summary>
        public void Answer(string pathPart, HttpStatusCode status, string json) =>
            _routes.Insert(0, (pathPart, _ => Task.FromResult(Json(status, json))));

        public void Answer(string pathPart, Func<HttpRequestMessage, Task<HttpResponseMessage>> answer) =>
            _routes.Insert(0, (pathPart, answer));

        /// <summary>
        /// Marks the body as UTF-8 JSON whatever the status is or whatever the content holds.
        /// CoreRulesTests sends HTML this way with error statuses.
        /// </summary>
        public static HttpResponseMessage Json(HttpStatusCode status, string json) =>
            new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri.AbsoluteUri;
            lock (Requests)
                Requests.Add(request.Method + " " + uri);
            // Matches the part as a case-insensitive substring of the whole URI, including host
            // and query. With no match, FirstOrDefault gives the default tuple, whose Answer is
            // null.
            var route = _routes.FirstOrDefault(r => uri.Contains(r.PathPart, StringComparison.OrdinalIgnoreCase));
            // Unmatched requests get 200 with "{}". If an answer throws, as the BadGateway case
            // does, this call fails with that exception.
            var response = await (route.Answer != null ? route.Answer(request) : Task.FromResult(Json(HttpStatusCode.OK, "{}")));
            // Links the response to its request, so code that reads RequestMessage from the
            // response sees the request that was sent.
            response.RequestMessage = request;
            return response;
        }

        /// <summary>
        /// There is nothing to release, because no connection or stream is held.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Records each call as a short tag, such as "snackbar " plus the message or "error " plus the
    /// error type. Every dialog or alert returns the first button, so the app goes on as if the
    /// first button had been tapped.
    /// </summary>
    internal sealed class RecordingMessages : IInfoMessageService
    {
        public List<string> Shown { get; } = new();

        /// <summary>
        /// Locked because messages can be shown from different threads.
        /// </summary>
        private void Add(string what)
        {
            lock (Shown)
                Shown.Add(what);
        }

        public void ShowSuccessfulLogin(SuccessfulLoginViewModel.Parameter parameter = null) => Add("login");
        public void ShowSuccessfulSignUp(SuccessfulSignUpViewModel.Parameter parameter) => Add("signup");
        public void ShowCommonError(FullscreenErrorType errorType = FullscreenErrorType.UnknownError, bool closeable = true, Action onNext = null) => Add("error " + errorType);
        public void ShowBlockedAccountError() => Add("blocked");
        public void ShowNotImplementedMessage() => Add("not implemented");
        public void ShowSnackbar(string message, SnackbarImage image = SnackbarImage.Attention, int seconds = 0) => Add("snackbar " + message);
        public void ShowAlert(string title, string message, AlertButton[] alertButtons, CancellationToken token = default, bool isCanceledOnTouchOutside = true, bool isCanceledOnBack = true) => Add("alert " + title);
        public Task<AlertButton> ShowAlertAsync(string title, string message, AlertButton[] alertButtons, CancellationToken token = default)
        {
            Add("alert " + title);
            // A null button array gives a null button instead of throwing.
            return Task.FromResult(alertButtons?.FirstOrDefault());
        }
        public Task<(AlertButton button, string textFieldText)> ShowTextFieldAlertAsync(string title, string message, AlertButton[] alertButtons, CancellationToken token = default)
        {
            Add("alert " + title);
            // Returns the first button together with an empty text field.
            return Task.FromResult((alertButtons?.FirstOrDefault(), string.Empty));
        }
        public void ShowMaintenanceScreen(MaintenanceViewModel.Parameter parameter) => Add("maintenance");
        public void ShowVpnScreen(VpnViewModel.Parameter parameter) => Add("vpn");
        public Task<AlertButton> ShowDialogAsync(string title, string message, params AlertButton[] alertButtons)
        {
            Add("dialog " + title);
            return Task.FromResult(alertButtons?.FirstOrDefault());
        }
        public void ShowHomePage() => Add("home");
    }

    internal sealed class RecordingNavigation : INavigationService
    {
        public List<(Type Screen, object Parameter)> Opened { get; } = new();

        /// <summary>
        /// Records the screen type and its parameter, then runs afterNavigation at once, so code
        /// that follows navigation runs within this call.
        /// </summary>
        public void NavigateTo(Type viewModelType, object parameter = null, Action afterNavigation = null)
        {
            Opened.Add((viewModelType, parameter));
            afterNavigation?.Invoke();
        }

        /// <summary>
        /// Actions that are not screens are recorded with a null type and a tag or the dialled
        /// number.
        /// </summary>
        public void WriteFeedback() => Opened.Add((null, "feedback"));
        public void CallToLanmerioSupport() => Opened.Add((null, "call"));
        public void CallTo(string number) => Opened.Add((null, number));
        public void ReadyForDelayedNavigation() { }
        public void ReadyForNavigationAfterAuth() { }
    }

    internal sealed class CountingRestart : IRestartService
    {
        /// <summary>
        /// A public field rather than a property, so Interlocked can take it by ref and count
        /// restarts from any thread.
        /// </summary>
        public int Count;
        public void Restart() => Interlocked.Increment(ref Count);
    }

    /// <summary>
    /// Reports an Android device with fixed ids and versions, and notifications always enabled.
    /// </summary>
    internal sealed class TestDevice : IDeviceService
    {
        public string Udid => "test-device";
        public bool IsAndroid => true;
        public bool IsiOS => false;
        public bool IsHuawei => false;
        public string BuildVersion => "1.0";
        public string BuildNumberAndOSVersion => "1 Android";
        public string AppVersionBuildNumberAndOSVersion => "1.0 1 Android";
        public Task<bool> NotificationsEnabled() => Task.FromResult(true);
    }

    internal sealed class NoBiometry : IBiometryManager
    {
        /// <summary>
        /// Reports no biometry, and any authentication attempt fails.
        /// </summary>
        public BiometryTypes CanAuthenticate() => BiometryTypes.None;
        public Task<bool> AuthenticateAsync() => Task.FromResult(false);
        public void OpenBiometrySettings() { }
    }

    /// <summary>
    /// Every question is answered with Agree or true, and the address dialog and the close call do
    /// nothing.
    /// </summary>
    internal sealed class AgreeingStoreDialog : ICurrentStoreSelectDialog, IWaitListDialogService
    {
        public Task<AgreeState> ShowUnsubscribeDialogAsync() => Task.FromResult(AgreeState.Agree);
        public Task<bool> ShowWaitListFilterDialogAsync() => Task.FromResult(true);
        public void ShowSelectAddressDialog(AddressViewModel.Parameter parameter) { }
        public Task<AgreeState> ShowAskDeliveryTypeDialogAsync(ReceivingMethod method, bool selectedStoreHasOfflinePayment = true) => Task.FromResult(AgreeState.Agree);
        public Task<AgreeState> ShowAgeGateDialogAsync() => Task.FromResult(AgreeState.Agree);
        public void CloseDialogIfShown() { }
    }

    internal sealed class RecordingModifications : IModificationsDialogService
    {
        public List<Product> Shown { get; } = new();
        /// <summary>
        /// Keeps each product the popup was asked for, in order.
        /// </summary>
        public void ShowModificationsPopup(Product product) => Shown.Add(product);
    }

    /// <summary>
    /// Login never succeeds, so the app stays on the guest path unless a test signs in some other
    /// way.
    /// </summary>
    internal sealed class GuestLogin : ILoginManager
    {
        public bool ShouldNavigateToProfile { get; set; }
        public Task<bool> LoginAsync(bool displayOnboardings, bool wasNotAuth = false) => Task.FromResult(false);
        public Task<bool> ProceedLoyaltyRolloutCardOptions() => Task.FromResult(false);
        public Task<bool> OpenCardBlocked() => Task.FromResult(false);
    }
}
