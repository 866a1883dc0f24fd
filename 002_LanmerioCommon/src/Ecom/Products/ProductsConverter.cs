/*
 * Extension and static helpers that turn prices, quantities, stock counts and list types into the
 * Russian display strings used by the catalog. Most switches on ProductUnitType throw
 * NotSupportedException for a value they do not list, while FromProductsTypeToTitle returns an
 * empty string instead. GetStockInfo builds on FromProductToQty.
 */
using System.Globalization;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Products;

public static class ProductsConverter
{
    public static string FromProductOfferToPricePerUnit(this ProductOffer product)
    {
        // C2 formats with the current culture's currency. For Gram_100 the price is divided by 10,
        // so a price of 250 prints as 25.00 per 100 g.
        var result = product.UnitType switch
        {
            ProductUnitType.Unit => $"{product.Price:C2}/шт",
            ProductUnitType.Kilogram_1 => $"{product.Price:C2}/кг",
            ProductUnitType.Gram_100 => $"{product.Price / 10d:C2}/100г",
            _ => throw new System.NotSupportedException()
        };

        return result;
    }

    /// <summary>
    /// Pieces are truncated, so 2.7 gives "2 шт". Weight units are shown in kilograms. With
    /// withFraction, 1.5 gives "1,50 кг" because the ru-RU culture uses a comma; without it, 1.5
    /// gives "1 кг". addDot only affects pieces.
    /// </summary>
    public static string FromProductToQty(this double qty, ProductUnitType unitType, bool addDot = false, bool withFraction = true)
    {
        var result = unitType switch
        {
            ProductUnitType.Unit => addDot ? $"{(int)qty} шт." : $"{(int)qty} шт",
            ProductUnitType.Kilogram_1 or ProductUnitType.Gram_100 => withFraction ?
                    qty.ToString("F2", CultureInfo.GetCultureInfo("ru-RU")) + " кг" :
                    $"{(int)qty} кг",
            _ => throw new System.NotSupportedException()
        };
        return result;
    }

    /// <summary>
    /// Uses the same split as FromProductToQty but without the unit, and F2 here follows the
    /// current culture.
    /// </summary>
    public static string FromProductToQtyNumber(double qty, ProductUnitType unitType)
    {
        var result = unitType switch
        {
            ProductUnitType.Unit => $"{(int)qty}",
            ProductUnitType.Kilogram_1 or ProductUnitType.Gram_100 => $"{qty:F2}",
            _ => throw new System.NotSupportedException()
        };
        return result;
    }

    public static string QuantityAlias(this ProductUnitType unitType)
    {
        var result = unitType switch
        {
            ProductUnitType.Unit => "шт",
            ProductUnitType.Kilogram_1 or ProductUnitType.Gram_100 => "кг",
            _ => throw new System.NotSupportedException()
        };
        return result;
    }

    public static string QuantityAliasExtended(ProductUnitType unitType)
    {
        var result = unitType switch
        {
            ProductUnitType.Unit => "шт",
            ProductUnitType.Kilogram_1 => "кг",
            ProductUnitType.Gram_100 => "100 г",
            _ => throw new System.NotSupportedException()
        };
        return result;
    }

    /// <summary>
    /// Stock equal to the cap value for its unit prints with a plus sign. Any other value is scaled
    /// to kilograms or left as pieces, so 250 with Kilogram_1 gives 2.5 kg, formatted by the
    /// current culture.
    /// </summary>
    public static string I_GetStockCount(int stock, ProductUnitType unitType)
    {
        switch(unitType)
        {
            case ProductUnitType.Kilogram_1:
                return $"{(stock == 10 ? "10+ " : $"{stock / 100d} ")}кг";
            case ProductUnitType.Gram_100:
                // Stock counts 100 g units, so 5 shows as half a kilogram.
                return $"{(stock == 1000 ? "10+ " : $"{stock / 10d} ")}кг";
            default:
                return $"{(stock == 999 ? "1000+ " : $"{stock} ")}шт";
        }
    }

    /// <summary>
    /// Returns null when stock or price is missing or the quantity is not positive, and a fixed
    /// "many" text above 999. Otherwise the quantity is formatted by the price's unit type, so 3
    /// pieces give "В наличии: 3 шт.". Weight is truncated to whole kilograms unless withFraction
    /// is set.
    /// </summary>
    public static string? GetStockInfo(Product product, bool withFraction = false)
    {
        var price = product.Price;
        var stock = product.Stock;
        if (stock == null || price == null)
            return null;
        if (stock.Qty <= 0)
            return null;
        if (stock.Qty > 999)
            return "В наличии: много";
        var qty = ProductsConverter.FromProductToQty(stock.Qty, price.UnitType, false, withFraction);
        return $"В наличии: {qty}.";
    }

    public static string FromProductsTypeToTitle(this ProductsToLoad type)
    {
        var result = type switch
        {
            ProductsToLoad.ByPromoOnly => "Суперцены",
            ProductsToLoad.ByCashbackAvailable => "Мой Кешбэк",
            _ => string.Empty
        };

        return result;
    }
}
