namespace Lanmerio.Common.Ecom.Products.Gluings;

public static class GluingValueStateExtensions
{
    /// <summary>
    /// Takes the number of properties in which the variant differs from the current product: none
    /// is the product itself, one is a selectable neighbour, more is disabled.
    /// </summary>
    public static GluingValueState ToState(int differentPropertiesCount)
    {
        return differentPropertiesCount switch
        {
            <= 0 => GluingValueState.Selected,
            1 => GluingValueState.Active,
            _ => GluingValueState.Disabled
        };
    }
}
