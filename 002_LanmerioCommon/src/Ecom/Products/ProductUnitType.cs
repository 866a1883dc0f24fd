namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// Unit a product is sold and priced in; Piece, Kilogramm and PerKilo are other names of Unit and
/// Kilogram_1.
/// </summary>
public enum ProductUnitType
{
    Unit = 0,
    Kilogram_1 = 1,
    Gram_100 = 2,
    Meter = 3,
    Piece = Unit,
    Kilogramm = Kilogram_1,
    PerKilo = Kilogram_1
}
