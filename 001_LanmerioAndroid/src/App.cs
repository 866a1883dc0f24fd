/*
 * Sets up process-wide services when the Android application starts and forwards memory-pressure
 * signals to the .NET garbage collector and the Glide image cache. OnCreate runs in every process
 * of the app, so the process name decides what runs where: analytics SDKs are activated only in
 * the main process, while each other process gets its own WebView data directory. One DI container
 * built in OnCreate supplies the analytics listeners, and JSON warm-up starts off-thread first so
 * it overlaps the rest of startup.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Android.AppAnalytics.YandexMetrica;
using Lanmerio.Android.Common;
using Lanmerio.Android.DependencyInjection;
using Lanmerio.Common;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Analytics.MindboxSdk;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.Profile;
using Bumptech.Glide;
using Bumptech.Glide.Load.Engine.Cache;
using Com.Yandex.Metrica;
using DryIoc;
using Java.Lang;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;

namespace Lanmerio.Android
{
    [Application(
        AllowBackup = true,
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        Label = "@string/app_name",
        SupportsRtl = false,
        LargeHeap = true,
        Theme = "@style/AppTheme",
        HardwareAccelerated = true,
        NetworkSecurityConfig = "@xml/network_security_config")]
    // ReSharper disable once UnusedType.Global
    internal class App : Application
    {
        /// <summary>
        /// True only when the current process name equals the package name, which is the main
        /// process; a null process name gives false.
        /// </summary>
        bool IsMainProcess => (PackageName?.Equals(CurrentProcessName)) ?? false;
        string CurrentProcessName
        {
            get
            {
                // From API 28 the platform reports the process name directly; older versions fall
                // back to matching this process id against the running-process list.
                if (OperatingSystem.IsAndroidVersionAtLeast(28))
                {
                    return ProcessName;
                }

                var currentProcessPid = global::Android.OS.Process.MyPid();
                var manager = ActivityManager.FromContext(Application.Context);
                // Returns null when the activity service or its process list is unavailable, which
                // makes IsMainProcess false.
                if (manager == null)
                {
                    return null;
                }

                var runningAppProcesses = manager.RunningAppProcesses;
                if (runningAppProcesses == null)
                {
                    return null;
                }

                return runningAppProcesses.First(p => p.Pid == currentProcessPid).ProcessName;
            }
        }
        /// <summary>
        /// Constructor used by the Android runtime bridge when the Java side creates the
        /// application object.
        /// </summary>
        protected App(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            WarmUpNewtonsoftJsonWithProfile();

            // Must run before any WebView is created in this process, because the data-directory
            // suffix can only be set before first use.
            SetupWebviewForCurrentProcess();

            var container = Lanmerio.Common.Setup.DIContainer(DependencyRegistry.Register);

            // Device-id and activity tracking are limited to the main process so secondary
            // processes do not start a second analytics session.
            if (IsMainProcess)
            {
                var config = YandexMetricaConfig.NewConfigBuilder("<APPMETRICA_API_KEY>").Build();
                YandexMetrica.Activate(Application.Context, config);
                YandexMetrica.EnableActivityAutoTracking(this);
                YandexMetrica.RequestAppMetricaDeviceID(container.Resolve<YandexMetricaDeviceIdListener>());
            }

            // Forces the light theme on API 29 and later regardless of the system dark-mode
            // setting.
            if(OperatingSystem.IsAndroidVersionAtLeast(29))
            {
                AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            }

            // Runs in every process, unlike the SDKs guarded by IsMainProcess, so crashes in
            // secondary processes are also collected.
            Microsoft.AppCenter.AppCenter.Start("<APPCENTER_APP_SECRET>",
                typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            if(IsMainProcess)
            {
                try
                {
                    container.Resolve<IMindboxSdkAnalytics>().Init();
                }
                catch(System.Exception e)
                {
                    DevAnalytics.Report("Cant resolve MindboxSDK on Android", e);
                }
            }

            // Tells the binding library which event signals a change of each bound property, so
            // bindings on Text and SelectedItemPosition refresh when the user edits or picks an
            // item.
            EBind.EBinding.AddTriggerRule<TextView>(nameof(TextView.Text), nameof(TextView.TextChanged));
            EBind.EBinding.AddTriggerRule<AppCompatSpinner>(nameof(AppCompatSpinner.SelectedItemPosition), nameof(AppCompatSpinner.ItemSelected));

            Platform.Init(this);

            var builder = new GlideBuilder();
            // Caps the on-disk image cache at 30 MB (30 × 1024 × 1024 = 31,457,280 bytes) inside
            // the app's internal cache directory.
            builder.SetDiskCache(new InternalCacheDiskCacheFactory(Application.Context, 1024 * 1024 * 30));
            Glide.Init(ApplicationContext, builder);
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // The stronger the pressure level, the harsher the collection: Optimized lets the
            // runtime skip it, Forced always collects, and the critical levels also block until
            // collection finishes.
            switch (level)
            {
                case TrimMemory.RunningModerate:
                case TrimMemory.UiHidden:
                case TrimMemory.Background:
                    System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Optimized, false);
                    break;
                case TrimMemory.RunningLow:
                case TrimMemory.Moderate:
                    System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced, false);
                    break;
                case TrimMemory.RunningCritical:
                case TrimMemory.Complete:
                    System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced, true);
                    break;
            }

            // Glide receives every level, including ones the switch ignores, so it can shrink its
            // memory caches itself.
            Glide.Get(ApplicationContext).OnTrimMemory(level);

            base.OnTrimMemory(level);
        }

        private void SetupWebviewForCurrentProcess()
        {
            if(OperatingSystem.IsAndroidVersionAtLeast(28))
            {
                // Only non-main processes get a suffix, leaving the main process on the default
                // WebView directory; Android rejects two processes sharing one.
                if(Application.ProcessName != PackageName)
                {
                    WebView.SetDataDirectorySuffix(Application.ProcessName);
                }
            }
        }

        private void WarmUpNewtonsoftJsonWithProfile()
        {
            // Sample payload shaped like a real profile response so the serializer meets every
            // property and nested type of ProfileModel.
            const string profileModelToDeserialize =
                "\n{'FirstName':'Test','LastName':'User','Patronymic':null,'Email':'user@mail.example','Phone':'70000000000','IsVirtualCard':false,'Gender':2,'Birthday':'2003-04-13T00:00:00','Region':null,'City':null,'Subscribes':[{'Id':11199,'CommunicationType':{'Id':3,'Title':'mobile_push'},'Type':{'Id':1,'Title':'Общая'},'StartDate':'2022-02-11T15:33:21.164+07:00','EndDate':null},{'Id':9474,'CommunicationType':{'Id':1,'Title':'e-mail'},'Type':{'Id':1,'Title':'Общая'},'StartDate':'2021-08-17T16:12:51.819+07:00','EndDate':null}],'Stores':[],'Addresses':[],'UserStatus':'active','ConfirmPhoneDt':'2021-04-15T14:47:05.312+0000','ClientAccountId':'00000000-0000-0000-0000-000000000000','MagentoAccountId':1000000,'PhoneConfirmation':true,'PrivacyPolicyFlag':true,'FullName':'Test User','CashbackQrCode':'00200000000-0000-0000-0000-000000000000','LoyaltyFlag':true,'IsConfirmedSocialStatus':false,'LoyaltyId':'1000','CardNumber':null,'Cvc':null,'QrCode':null,'PointsAmount':0,'EPointsAmount':0,'MarksAmount':0,'CardStatus':0}";

            // Runs on a pool thread and discards the result; the first deserialization only builds
            // the serializer's cached type contracts, making the real profile load faster, and
            // SafeFireAndForget keeps any exception from reaching startup.
            Task.Run(() =>
            {
                JsonConvert.DeserializeObject<ProfileModel>(profileModelToDeserialize);
            }).SafeFireAndForget();
        }
    }
}
