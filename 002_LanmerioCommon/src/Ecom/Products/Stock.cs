using System.Collections.Generic;
using Lanmerio.Common.Ecom.Products.ViewModels;

namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// Stock of a product in the active store, with the other shops that have it.
/// </summary>
public class Stock
{
    public double Qty { get; set; }
    public int StoreId { get; set; }
    public List<AvailableShop> Shops { get; set; } = new();
    public double? PriceFrom { get; set; }
    public bool? NotAvailable { get; set; }
}
