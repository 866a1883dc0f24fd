namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// "N+1" promotion: Value + 1 items for the price of Value.
/// </summary>
public class PlusOnePromotion
{
    public int? Value { get; set; }
    public string DateStart { get; set; }
    public string DateEnd { get; set; }
}
