/*
 * Exposes one read-write setting, CartOnline.
 */
namespace Lanmerio.Common.Ecom
{
    public interface IEcomSettings
    {
        bool CartOnline { get; set; }
    }
}
