// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): runtime
// permissions. Granting one takes a user at the device; on this host none is there, so every permission
// is Denied, asking again changes nothing and no rationale is to be shown.
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
        Limited = 5,
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>()
            where TPermission : BasePermission, new() =>
            new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Denied);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Denied);

            public virtual bool ShouldShowRationale() => false;
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }

        public class Media : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }
    }
}
