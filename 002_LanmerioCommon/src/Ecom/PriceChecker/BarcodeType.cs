/*
 * Barcode kinds: two EAN lengths and QR; Ean8 is 0.
 */
namespace Lanmerio.Common.Ecom.PriceChecker;

public enum BarcodeType
{
    Ean8,
    Ean13,
    Qr
}
