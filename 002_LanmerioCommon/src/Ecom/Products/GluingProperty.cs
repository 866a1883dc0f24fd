namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// One property value of a glued product variant: the variant's product code, the property and
/// its value.
/// </summary>
public class GluingProperty
{
    public GluingProperty(string productCode, string name, string propertyCode, string value, int sortOrder)
    {
        ProductCode = productCode;
        Name = name;
        PropertyCode = propertyCode;
        Value = value;
        SortOrder = sortOrder;
    }

    public string ProductCode { get; }
    public string Name { get; }
    public string PropertyCode { get; }
    public string Value { get; }
    public int SortOrder { get; }
}
