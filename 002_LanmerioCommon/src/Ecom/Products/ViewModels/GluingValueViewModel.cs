using Lanmerio.Common.Ecom.Products.Gluings;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

/// <summary>
/// One value of a gluing row, linking to the variant (ProductCode) that has it.
/// </summary>
public class GluingValueViewModel
{
    public GluingValueViewModel(string value, string productCode, GluingValueState state)
    {
        Value = value;
        ProductCode = productCode;
        State = state;
    }

    public string Value { get; }

    public string ProductCode { get; }

    public GluingValueState State { get; }
}
