/*
 * Builds a one-line device summary for feedback: app and OS version plus device ID, read from
 * IDeviceService on every access.
 */
using Lanmerio.Common.Common;

namespace Lanmerio.Common.Feedback;

public class FeedbackUserDataCollector: IFeedbackUserDataCollector
{
    private IDeviceService _deviceService;

    public FeedbackUserDataCollector(IDeviceService deviceService)
    {
        _deviceService = deviceService;
    }
    
    public string InformationForFeedback => $"Версия МП и ОС: {_deviceService.AppVersionBuildNumberAndOSVersion}, ID устройства: {_deviceService.Udid}";
}
