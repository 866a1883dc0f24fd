namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// A price in the unit the product is sold in; for Gram_100 it is the price of 100 g.
/// </summary>
public class Price
{
    public double Value { get; set; }
    public string Currency { get; set; }
    public ProductUnitType UnitType { get; set; }
}
