/*
 * Contract for the loyalty data shown around the card. Balance, soon-expiring points with their
 * date, delayed points and social status are each fetched with a timeout that defaults to 15 and
 * come back as a Result with a DomainError. It can also update the social status, optionally
 * together with the profile, and produce a hint list. Its properties carry the switches and texts
 * for e-points, points transfer and a lost connection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.LoyaltyProgram.Managers
{
    public interface ILoyaltyManager
    {
        bool IsEPointsEnabled { get; }

        string ConnectionErrorText { get; }

        string ConnectionErrorImage { get; }

        bool IsPointsTransferEnabled { get; }

        bool IsPointsTransferToUserEnabled { get; }

        bool IsPointsTransferToLanmerioFundEnabled { get; }

        string PointsTransferDisabledMessage { get; }

        string PointsTransferToLanmerioFundDisabledMessage { get; }

        string PointsTransferToUserDisabledMessage { get; }

        bool IsConnectionLost { get; }

        Task UpdateSocialStatus(bool updateProfile = true);

        IEnumerable<HintEntity> ProduceHintsList();

        Task<Result<LoyaltyCardEntity, DomainError>> GetBalanceAsync(int timeout = 15);

        Task<Result<ExpirationPointsEntity, DomainError>> GetExpirationPointsAndDate(int timeout = 15);

        Task<Result<DelayedPointsEntity, DomainError>> GetDelayedPoints(int timeout = 15);

        Task<Result<LoyaltyProgramSocialStatusResponse, DomainError>> GetSocialStatusAsync(int timeout = 15);
    }
}
