using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Extensions;

/// <summary>
/// Permission checks and requests; requests run on the main thread, where the system dialogs are shown.
/// </summary>
public static class PermissionExtensions
{
    /// <summary>
    /// The current status; Unknown when the check itself fails.
    /// </summary>
    public static async Task<PermissionStatus> CheckAsyncSafe<T>() where T : Permissions.BasePermission, new()
    {
        try
        {
            return await Permissions.CheckStatusAsync<T>();
        }
        catch (Exception)
        {
            return PermissionStatus.Unknown;
        }
    }

    public static Task<PermissionStatus> RequestAsync<T>() where T : Permissions.BasePermission, new()
    {
        return MainThread.InvokeOnMainThreadAsync(() => Permissions.RequestAsync<T>());
    }

    /// <summary>
    /// Asks the user only when the permission is not granted yet.
    /// </summary>
    public static async Task<PermissionStatus> CheckOrRequestAsync<T>() where T : Permissions.BasePermission, new()
    {
        var status = await CheckAsyncSafe<T>();
        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        return await RequestAsync<T>();
    }

    public static Task<bool> ShouldShowRationale<T>() where T : Permissions.BasePermission, new()
    {
        return MainThread.InvokeOnMainThreadAsync(() => Permissions.ShouldShowRationale<T>());
    }
}
