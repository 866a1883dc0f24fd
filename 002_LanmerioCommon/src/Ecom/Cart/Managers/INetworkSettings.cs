
/*
 * Assembly-internal contract that supplies a version string.
 */
namespace Lanmerio.Common.Ecom.Cart.Managers
{
    internal interface INetworkSettings
    {
        string GetVersionString();
    }
}
