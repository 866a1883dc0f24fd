/*
 * With no set values, Percent is 0, the enum default, and Points 1.
 */
namespace Lanmerio.Common.Ecom.Products;

public enum CashbackCalculationType
{
    Percent,
    Points
}
