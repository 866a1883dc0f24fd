// Stand-in for the Android host (Mono.Android: java.math.BigDecimal), only as the amount type of the
// AppMetrica stand-in's ECommerceAmount, which the app's cart items multiply by their quantity.
using Android.Runtime;

namespace Java.Math
{
    [Register("java/math/BigDecimal")]
    public sealed class BigDecimal : Java.Lang.Object
    {
        public BigDecimal(decimal value) => Value = value;

        public BigDecimal(double value) => Value = (decimal)value;

        public decimal Value { get; }

        public BigDecimal Multiply(BigDecimal multiplicand) => new BigDecimal(Value * multiplicand.Value);

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
