/*
 * Internal contract with one parameterless Handle method that returns nothing.
 */
namespace Lanmerio.Android.SafeEntrance
{
    internal interface ISafeEntranceFlowHandler
    {
        void Handle();
    }
}
