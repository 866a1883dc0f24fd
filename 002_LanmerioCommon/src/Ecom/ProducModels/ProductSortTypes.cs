using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.ProducModels;

public class ProductSortTypes
{
    /// <summary>
    /// The sort offered alone when the sort types can't be loaded.
    /// </summary>
    public static ProductSortType DefaultSort => new()
    {
        Name = "По популярности",
        Field = "popularity",
        Direction = "desc"
    };

    public List<ProductSortType> Items { get; set; }
}
