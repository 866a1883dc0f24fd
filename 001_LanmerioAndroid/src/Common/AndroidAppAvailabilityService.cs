/*
 * Returns true when the package manager finds a launch intent for the package; a null package
 * manager gives false.
 */
using Android.App;
using Lanmerio.Common.Common;

namespace Lanmerio.Android.Common
{
    public class AndroidAppAvailabilityService : IAppAvailabilityService
    {
        bool IAppAvailabilityService.MirPayAvailable
            => Application.Context.PackageManager?.GetLaunchIntentForPackage("ru.nspk.mirpay") is not null;
    }
}
