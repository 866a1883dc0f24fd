/*
 * A pass-through over IPointsTransferService for three transfers: points to the fund, points to
 * another user by phone number, and stamps to another user. Each method awaits the service and
 * rebuilds the Result. It returns the failure's PointsTransactionError, or else the response DTO
 * unchanged. Amounts and phone numbers reach the service exactly as given.
 */
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.Base.Errors.Custom;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Managers
{
    public class PointsTransferManager : IPointsTransferManager
    {
        private readonly IPointsTransferService _pointsTransferService;

        public PointsTransferManager(IPointsTransferService pointsTransferService)
        {
            _pointsTransferService = pointsTransferService;
        }

        /// <summary>
        /// A fund transfer names no recipient; only the amount is sent.
        /// </summary>
        public async Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToLanmerioFund(int amount)
        {
            var result = await _pointsTransferService.PointsTransferToLanmerioFund(amount);

            if (result.IsFailure)
            {
                return Result.Failure<PointsTransferResponseDto, PointsTransactionError>(result.Error);
            }

            return result.Value;
        }

        /// <summary>
        /// The recipient is a phone number held as a long, so leading zeros or a plus sign cannot
        /// be carried.
        /// </summary>
        public async Task<Result<PointsTransferResponseDto, PointsTransactionError>> PointsTransferToAnotherUserAsync(long phoneNumber, int amount)
        {
            var result = await _pointsTransferService.PointsTransferToAnotherUserAsync(phoneNumber, amount);

            if (result.IsFailure)
            {
                return Result.Failure<PointsTransferResponseDto, PointsTransactionError>(result.Error);
            }

            return result.Value;
        }

        /// <summary>
        /// Same flow as the points transfer, but the service is asked to move stamps instead.
        /// </summary>
        public async Task<Result<PointsTransferResponseDto, PointsTransactionError>> StampsTransferToAnotherUserAsync(long phoneNumber, int amount)
        {
            var result = await _pointsTransferService.StampsTransferToAnotherUserAsync(phoneNumber, amount);

            if (result.IsFailure)
            {
                return Result.Failure<PointsTransferResponseDto, PointsTransactionError>(result.Error);
            }

            return result.Value;
        }
    }
}
