/*
 * Declares reads for upcoming point expirations and for delayed points, each returning a Result
 * with a DomainError on failure.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public interface ILoyaltyPointsExpirationService
{
    /// <summary>
    /// The default timeout of 15 has the same value as Timeouts.DEFAULT_REQUEST but is written as a
    /// literal.
    /// </summary>
    Task<Result<IEnumerable<ExpirationPointsEntity>, DomainError>> GetPointsExpirationsAsync(int timeout = 15);
        
    Task<Result<DelayedPointsEntity, DomainError>> GetDelayedPointsAsync(int timeout = 15);
}
