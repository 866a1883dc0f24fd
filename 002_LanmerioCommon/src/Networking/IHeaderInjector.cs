/*
 * Declares header injection for a URL, either into a new dictionary returned through out or into
 * an existing one.
 */
namespace Lanmerio.Common.Networking;

public interface IHeaderInjector
{
    bool Inject(string url, out IDictionary<string, string> headers);

    bool Inject(string url, IDictionary<string, string> existingHeaders);
}
