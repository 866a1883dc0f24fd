/*
 * Asks for always-on location permission at most once, as tracked by a stored settings flag. It
 * reads the current LocationAlways status. Only when that status is not granted and the flag is
 * unset does it mark the flag and hand the request to the platform subclass's RequestInternal.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Extensions;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Common
{
    public abstract class BaseLocationPermissionManager : ILocationPermissionManager
    {
        private readonly IApplicationSettings _applicationSettings;

        protected BaseLocationPermissionManager(IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }
        
        protected abstract Task<PermissionStatus> RequestInternal();

        public async Task<PermissionStatus> RequestBackgroundPermission()
        {
            var status = await PermissionExtensions.CheckAsyncSafe<Permissions.LocationAlways>();

            if (status is not PermissionStatus.Granted && !_applicationSettings.IsLocationDialogShown)
            {
                // The flag is set before the request is awaited, so a later call after a denial
                // returns the checked status instead of prompting again.
                _applicationSettings.IsLocationDialogShown = true;
                return await RequestInternal();
            }

            return status;
        }
    }
}
