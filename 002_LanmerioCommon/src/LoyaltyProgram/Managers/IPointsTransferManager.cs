/*
 * Declares the manager contract for moving points to the fund or to another user identified by
 * phone number, and for moving stamps to another user. Each call returns a Result carrying either
 * a PointsTransferResponseDto or a PointsTransactionError.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Custom;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Services;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Managers;

public interface IPointsTransferManager
{
    Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToLanmerioFund(
        int amount);
        
    Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToAnotherUserAsync(long phoneNumber, int amount);
        
    Task<Result<PointsTransferResponseDto, PointsTransactionError>> StampsTransferToAnotherUserAsync(long phoneNumber, int amount);
}
