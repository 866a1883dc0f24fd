using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// Stamps a product collects, with the limit they are given up to.
/// </summary>
public class CollectibleInfo
{
    public int Stamps { get; set; }
    public double? Limit { get; set; }
    public LimitType? LimitType { get; set; }
    public string InformerText { get; set; }
}
