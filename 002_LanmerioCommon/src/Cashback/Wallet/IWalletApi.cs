/*
 * Declares the Refit calls that fetch wallet passes for the loyalty and cashback QR codes; each
 * call sends the profile token in the access_token header and accepts a cancellation token.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Cashback.Wallet.DTO;
using Refit;

namespace Lanmerio.Common.Cashback.Wallet
{
    /// <summary>
    /// Refit contract for the wallet passes of the loyalty and cashback QR codes. Android gets an
    /// add-URL, iOS the raw pass file.
    /// </summary>
    public interface IWalletApi
    {
        /// <summary>
        /// Only the loyalty pass has an Android check call; it sends the same two headers as the
        /// loyalty pass request.
        /// </summary>
        [Get("/wallet/loyalty/android/check")]
        Task<PassCheckAndroidDTO> LoyaltyQrPassCheckAndroid([Header("access_token")] string token80, [Header("device_id")] string deviceId, CancellationToken cancellationToken);

        /// <summary>
        /// The declared result is nullable, so callers check for null before using the pass.
        /// </summary>
        [Get("/wallet/loyalty/android")]
        Task<PassAndroidDTO?> LoyaltyQrPassAndroid([Header("access_token")] string token80, [Header("device_id")] string deviceId, CancellationToken cancellationToken);

        [Get("/wallet/cashback/android")]
        Task<PassAndroidDTO?> CashbackQrPassAndroid([Header("access_token")] string token80, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the raw response rather than a DTO, so the caller reads the pass file from its
        /// content and owns its disposal; iOS calls send no device_id.
        /// </summary>
        [Get("/wallet/loyalty/ios")]
        Task<HttpResponseMessage> LoyaltyQrPassiOS([Header("access_token")] string token80, CancellationToken cancellationToken);

        [Get("/wallet/cashback/ios")]
        Task<HttpResponseMessage> CashbackQrPassiOS([Header("access_token")] string token80, CancellationToken cancellationToken);
    }
}
