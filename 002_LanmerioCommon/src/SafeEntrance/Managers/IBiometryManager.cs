/*
 * Device biometry access: query the available kind, run an authentication prompt, open system
 * settings.
 */
using Lanmerio.Common.SafeEntrance.Enums;
using System.Threading.Tasks;

namespace Lanmerio.Common.SafeEntrance.Managers
{
    public interface IBiometryManager
    {
        BiometryTypes CanAuthenticate();

        Task<bool> AuthenticateAsync();

        void OpenBiometrySettings();
    }
}
