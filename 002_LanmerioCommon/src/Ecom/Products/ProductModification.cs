using System.Collections.Generic;
using Lanmerio.Common.Ecom.Products.ViewModels;

namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// A modification of a product (size, colour ...) with the values to choose from.
/// </summary>
public class ProductModification
{
    public string Code { get; set; }
    public string Name { get; set; }
    public ProductModificationViewType ViewType { get; set; }
    public List<ProductModificationValue> Values { get; set; }
}
