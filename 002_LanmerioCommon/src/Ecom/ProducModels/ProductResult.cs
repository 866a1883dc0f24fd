using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.ProducModels;

/// <summary>
/// One page of a product list; TotalCount is the size of the whole list.
/// </summary>
public class ProductResult
{
    public List<Product> Items { get; set; }
    public int TotalCount { get; set; }
    public bool IsAdult { get; set; }
}
