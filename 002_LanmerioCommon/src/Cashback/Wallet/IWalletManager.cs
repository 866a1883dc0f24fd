/*
 * Checks for and adds the loyalty and cashback QR passes to the device wallet, reporting the
 * outcome as a bool.
 */
using System.Threading.Tasks;

namespace Lanmerio.Common.Cashback.Wallet
{
    public interface IWalletManager
    {
        Task<bool> CanAddLoyaltyQr();

        Task<bool> AddLoyaltyQr();

        Task<bool> AddCashbackQr();
    }
}
