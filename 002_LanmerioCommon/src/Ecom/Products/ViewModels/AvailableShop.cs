namespace Lanmerio.Common.Ecom.Products.ViewModels;

/// <summary>
/// A shop that has the product in stock, as listed in the available shops popup.
/// </summary>
public class AvailableShop
{
    public int? Id { get; set; }
    public string Name { get; set; }
    public string AddressString { get; set; }
    public bool Applied { get; set; }
    public double? Qty { get; set; }
    public string Working { get; set; }
    public string QtyText { get; set; }

    /// <summary>
    /// Low stock: two units or less left in this shop.
    /// </summary>
    public bool IsLessOrEqualTwo => (Qty ?? 0) <= 2;
}
