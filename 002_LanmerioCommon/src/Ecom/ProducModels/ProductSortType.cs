namespace Lanmerio.Common.Ecom.ProducModels;

/// <summary>
/// A sort order of product lists: the field and direction sent to the catalogue.
/// </summary>
public class ProductSortType
{
    public int SerialNumber { get; set; }
    public string Name { get; set; }
    public string Field { get; set; }
    public string Direction { get; set; }
}
