/*
 * Maps price-checker barcode types one to one onto ZXing scanner formats, keeping the input's
 * order.
 */
using System;
using System.Linq;
using Lanmerio.Common.Ecom.PriceChecker;
using Com.Google.Zxing;

namespace Lanmerio.Android.Ecom.PriceChecker;

/// <summary>
/// The scanner's barcode formats for the view model's barcode types.
/// </summary>
internal static class Utils
{
    /// <summary>
    /// A type with no case here throws rather than being skipped, so the output always matches the
    /// input in length.
    /// </summary>
    public static BarcodeFormat[] Convert(BarcodeType[] barcodeTypes) =>
        barcodeTypes.Select(type => type switch
        {
            BarcodeType.Ean8 => BarcodeFormat.Ean8,
            BarcodeType.Ean13 => BarcodeFormat.Ean13,
            BarcodeType.Qr => BarcodeFormat.QrCode,
            _ => throw new ArgumentOutOfRangeException(nameof(barcodeTypes), type, null)
        }).ToArray();
}
