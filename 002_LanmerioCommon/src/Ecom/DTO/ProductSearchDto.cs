namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// A product of a search result category; it has the catalogue product's shape.
    /// </summary>
    public class ProductSearchDto : ProductDto
    {
    }
}
