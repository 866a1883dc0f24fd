/*
 * Receives the AppMetrica device id asynchronously and stores it through the shared
 * AppMetrica.SetDeviceId. Errors are ignored, so nothing is stored in that case.
 */
using static Lanmerio.Common.Analytics.AppAnalytics;
using Com.Yandex.Metrica;
using Java.Lang;
using Exception = System.Exception;

namespace Lanmerio.Android.AppAnalytics.YandexMetrica;


internal class YandexMetricaDeviceIdListener : Java.Lang.Object, IAppMetricaDeviceIDListener
{
    public void OnError(AppMetricaDeviceIDListenerReason p0)
    {
        return;
    }

    public void OnLoaded(string deviceId)
    {
        AppMetrica.SetDeviceId(deviceId);
    }
}
