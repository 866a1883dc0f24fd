using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// One value of a product modification; Key is the value sent back to the cart.
/// </summary>
public class ProductModificationValue
{
    public string Key { get; set; }
    public string Description { get; set; }
    public string PreviewImageId { get; set; }
    public List<string> ImageIds { get; set; }
}
