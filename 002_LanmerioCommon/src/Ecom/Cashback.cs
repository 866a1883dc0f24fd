using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;

namespace Lanmerio.Common.Ecom;

/// <summary>
/// Cashback a product earns: an amount in percent or in points, up to Limit units of LimitType.
/// </summary>
public class Cashback
{
    public int Amount { get; set; }
    public CashbackCalculationType CalculationType { get; set; }
    public double Limit { get; set; }
    public LimitType LimitType { get; set; }
    public bool IsDelayed { get; set; }
}
