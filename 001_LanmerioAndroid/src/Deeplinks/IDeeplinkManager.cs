/*
 * Resolves a deeplink asynchronously in the context of the given fragment.
 */
using AndroidX.Fragment.App;
using Lanmerio.Common.Deeplinks;
using System.Threading.Tasks;

namespace Lanmerio.Android.Deeplinks;

public interface IDeeplinkManager
{
    Task ResolveDeeplink(Fragment fragment, Deeplink deeplink);
}
