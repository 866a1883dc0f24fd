/*
 * Declares the current environment holder, which raises EnvironmentChangedWeak with the new value.
 */
namespace Lanmerio.Common.Networking;

public interface IEnvironmentManager
{
    Environment CurrentEnvironment { get; set; }
    event Action<Environment> EnvironmentChangedWeak;
}
