/*
 * Rounds stock down to a whole number of basket steps, so the cart never offers a partial step.
 * Meter-unit stock is returned unchanged.
 */
using Lanmerio.Common.Ecom.Products;

namespace Lanmerio.Common.Ecom.Cart
{
    internal static class CartHelper
    {
        public static decimal ComputeStock(double realStock, double basketStepDouble, ProductUnitType unitType)
        {
            if (unitType == ProductUnitType.Meter) return (decimal)realStock;

            var stock = (decimal)realStock;
            var step = (decimal)basketStepDouble;
            // Example: stock 7.5 with step 2 gives mod 1.5 and a result of 6. A zero step throws
            // DivideByZeroException.
            var mod = stock % step;
            var stockRounded = stock - mod;
            return stockRounded;
        }
    }
}
