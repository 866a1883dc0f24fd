namespace Lanmerio.Common.Ecom.ProducModels;

/// <summary>
/// The default sort of a category level.
/// </summary>
public class ProductSortSelection
{
    public string Field { get; set; }
    public string Direction { get; set; }
}
