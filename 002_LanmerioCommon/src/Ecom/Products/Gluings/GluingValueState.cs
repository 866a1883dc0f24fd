namespace Lanmerio.Common.Ecom.Products.Gluings;

/// <summary>
/// State of a glued variant's value: the current product's own value, a value one property away
/// from it, or a value that differs in more properties.
/// </summary>
public enum GluingValueState
{
    Selected,
    Active,
    Disabled
}
