// Stand-in for ZXing's core writer (com.google.zxing.MultiFormatWriter and com.google.zxing.common.BitMatrix)
// as bound for Android: it encodes with ZXing.Net, the .NET port of the same library.
using Android.Runtime;

namespace Com.Google.Zxing
{
    [Register("com/google/zxing/MultiFormatWriter")]
    public sealed class MultiFormatWriter : Java.Lang.Object
    {
        public Common.BitMatrix Encode(string contents, BarcodeFormat format, int width, int height) =>
            new Common.BitMatrix(new ZXing.MultiFormatWriter().encode(
                contents, (ZXing.BarcodeFormat)System.Enum.Parse(typeof(ZXing.BarcodeFormat), format.ToString()), width, height));
    }
}

namespace Com.Google.Zxing.Common
{
    [Register("com/google/zxing/common/BitMatrix")]
    public sealed class BitMatrix : Java.Lang.Object
    {
        private readonly ZXing.Common.BitMatrix _matrix;

        internal BitMatrix(ZXing.Common.BitMatrix matrix) => _matrix = matrix;

        public int Width => _matrix.Width;

        public int Height => _matrix.Height;

        public bool Get(int x, int y) => _matrix[x, y];
    }
}
