/*
 * Restarts the app by launching its launcher activity as a fresh task and then ending the current
 * process.
 */
using Android.Content;
using Lanmerio.Common;
using Lanmerio.Common.Common;
using Java.Lang;
using DeviceRuntime = Java.Lang.Runtime;
using XamarinApplication = Android.App.Application;

namespace Lanmerio.Android.Common
{
    public class DroidRestartService : IRestartService
    {
        public void Restart()
        {
            var context = XamarinApplication.Context;
            Intent intent = Intent.MakeRestartActivityTask(context.PackageManager.GetLaunchIntentForPackage(context.PackageName).Component);
            intent.SetPackage(context.PackageName);
            context.StartActivity(intent);
            // The launch request is handed to the system first; only then does the process end,
            // with status 0.
            DeviceRuntime.GetRuntime().Exit(0);
        }
    }
}
