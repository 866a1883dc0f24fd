using System.IO;
using System.Threading.Tasks;

namespace Lanmerio.Common.Cashback.Wallet
{
    /// <summary>
    /// The device wallet, implemented by the platform head.
    /// </summary>
    public interface IWalletPassManager
    {
        Task<bool> LoyaltyQrPassCheckiOS();

        Task<bool> AddPassAndroid(string addUrl);

        Task<bool> AddPassiOS(Stream fileStream);
    }
}
