using Lanmerio.Common.Ecom.Products;

namespace Lanmerio.Common.Ecom.ProducModels;

/// <summary>
/// A modification of a product (its code and name) with the value the customer chose.
/// </summary>
public class SelectedModification
{
    public SelectedModification(string code, string name, ProductModificationValue value)
    {
        Code = code;
        Name = name;
        Value = value;
    }

    public string Code { get; }

    public string Name { get; }

    public ProductModificationValue Value { get; }
}
