/*
 * Declares the service-level transfers of points and stamps to another user by phone number, and
 * of points to the fund. Its methods match IPointsTransferManager's, with the same success and
 * error types.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Custom;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public interface IPointsTransferService
{
    Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToAnotherUserAsync(long phoneNumber,
        int amount);
    
    Task<Result<PointsTransferResponseDto, PointsTransactionError>> StampsTransferToAnotherUserAsync(
        long phoneNumber,
        int amount);
        
    Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToLanmerioFund(int amount);
}
