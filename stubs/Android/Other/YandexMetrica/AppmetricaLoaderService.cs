// Stand-in for the AppMetrica Android library's loader service (namespace Appmetrica): the head names it only
// so the linker keeps it; there is nothing to load here.
namespace Appmetrica
{
    public class AppmetricaLoaderService : Java.Lang.Object
    {
    }
}
