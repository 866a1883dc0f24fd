/*
 * Holds the QR code string returned under the "qr" key.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyProgramQrCodeResponseDto
    {
        [JsonProperty("qr")] public string QrCode { get; set; }
    }
}
