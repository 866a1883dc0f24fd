/*
 * Holds a brand's numeric id and its category list, both set once.
 */
namespace Lanmerio.Common.Ecom;

public class Brand
{
    public Brand(int id, List<Category> categories)
    {
        Id = id;
        Categories = categories;
    }

    public int Id { get; }

    public List<Category> Categories { get; }
}
