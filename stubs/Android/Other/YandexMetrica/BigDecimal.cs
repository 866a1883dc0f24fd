// Stand-in for the Android host (Mono.Android: java.math.BigDecimal), only as the amount type of the
// AppMetrica stand-in's ECommerceAmount. Not named by the app itself.
using Android.Runtime;

namespace Java.Math
{
    [Register("java/math/BigDecimal")]
    public sealed class BigDecimal : Java.Lang.Object
    {
        public BigDecimal(decimal value) => Value = value;

        public decimal Value { get; }

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
