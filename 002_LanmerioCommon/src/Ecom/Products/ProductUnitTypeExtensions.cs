/*
 * Turns a product unit type into the per-unit label shown to the user.
 */
using System;

namespace Lanmerio.Common.Ecom.Products
{
    public static class ProductUnitTypeExtensions
    {
        public static string ToPerUnitString(this ProductUnitType productUnitType)
        {
            return productUnitType switch
            {
                ProductUnitType.Unit          => "1 шт",
                ProductUnitType.Kilogram_1    => "1 кг",
                ProductUnitType.Gram_100      => "100 гр",
                _ => throw new ArgumentException($"{nameof(productUnitType)} value {productUnitType} is not supported")
            };
        }
    }
}
