// Stand-in for the Yandex AppMetrica Android SDK (com.yandex.metrica), an analytics service: it accepts
// the activation, profile and e-commerce reports and sends nothing; the device id request is answered
// (on the main loop) with a fixed local id.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Com.Yandex.Metrica.Ecommerce;
using Com.Yandex.Metrica.Profile;

namespace Com.Yandex.Metrica
{
    [Register("com/yandex/metrica/YandexMetrica")]
    public sealed class YandexMetrica : Java.Lang.Object
    {
        /// <summary>
        /// A fixed id is handed to every request, where the real SDK answers with the id it
        /// obtains; this stub never calls OnError.
        /// </summary>
        internal const string LocalDeviceId = "00000000000000000000000000000000";

        /// <summary>
        /// This is empty here, as are the report calls below, whereas the real SDK starts sending
        /// reports once activated.
        /// </summary>
        public static void Activate(Context context, YandexMetricaConfig config)
        {
        }

        public static void EnableActivityAutoTracking(Application application)
        {
        }

        /// <summary>Answers on the main loop, as the SDK does once its id is known.</summary>
        public static void RequestAppMetricaDeviceID(IAppMetricaDeviceIDListener listener) =>
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => listener?.OnLoaded(LocalDeviceId));

        public static void SetUserProfileID(string profileID)
        {
        }

        public static void ReportUserProfile(UserProfile profile)
        {
        }

        public static void ReportECommerce(ECommerceEvent @event)
        {
        }
    }

    [Register("com/yandex/metrica/YandexMetricaConfig")]
    public class YandexMetricaConfig : Java.Lang.Object
    {
        private YandexMetricaConfig(string apiKey) => ApiKey = apiKey;

        public string ApiKey { get; }

        public static Builder NewConfigBuilder(string apiKey) => new Builder(apiKey);

        [Register("com/yandex/metrica/YandexMetricaConfig$Builder")]
        public class Builder : Java.Lang.Object
        {
            private readonly string _apiKey;

            internal Builder(string apiKey) => _apiKey = apiKey;

            public YandexMetricaConfig Build() => new YandexMetricaConfig(_apiKey);
        }
    }

    [Register("com/yandex/metrica/AppMetricaDeviceIDListener")]
    public interface IAppMetricaDeviceIDListener : IJavaObject
    {
        void OnError(AppMetricaDeviceIDListenerReason reason);

        void OnLoaded(string deviceId);
    }

    [Register("com/yandex/metrica/AppMetricaDeviceIDListener$Reason")]
    public sealed class AppMetricaDeviceIDListenerReason : Java.Lang.Object
    {
        public static readonly AppMetricaDeviceIDListenerReason Network = new AppMetricaDeviceIDListenerReason();
        public static readonly AppMetricaDeviceIDListenerReason InvalidResponse = new AppMetricaDeviceIDListenerReason();
        public static readonly AppMetricaDeviceIDListenerReason Unknown = new AppMetricaDeviceIDListenerReason();

        private AppMetricaDeviceIDListenerReason()
        {
        }
    }
}
