/*
 * Supplies the wallet pass data for each platform. For Android it gives a check of the loyalty
 * pass and pass objects for the cashback and loyalty QR. For iOS it gives pass objects for both.
 * Each call returns a DTO or a domain error.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Wallet.DTO;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback.Wallet
{
    public interface IWalletService
    {
        Task<Result<PassCheckAndroidDTO, DomainError>> LoyaltyQrPassCheckAndroid();

        Task<Result<PassAndroidDTO, DomainError>> CashbackQrPassAndroid();

        Task<Result<PassAndroidDTO, DomainError>> LoyaltyQrPassAndroid();

        Task<Result<PassiOSDTO, DomainError>> CashbackQrPassiOS();

        Task<Result<PassiOSDTO, DomainError>> LoyaltyQrPassiOS();
    }
}
