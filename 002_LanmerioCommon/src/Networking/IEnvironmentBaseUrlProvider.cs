/*
 * Declares a mapping from an Environment value to its base URL string.
 */
namespace Lanmerio.Common.Networking;

public interface IEnvironmentBaseUrlProvider
{
    string BaseUrlForEnvironment(Environment env);
}
