namespace Lanmerio.Common.Ecom.ProducModels;

/// <summary>
/// A category of a search result with the products found in it.
/// </summary>
public class CategoryWithProduct
{
    public string Name { get; set; }
    public string ParentCategoryCode { get; set; }
    public string ParentCategoryName { get; set; }
    public Product[] Products { get; set; }
}
