/*
 * Declares a read of the loyalty purchase history as a sequence of LoyaltyProgramPurchase, with a
 * DomainError on failure.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public interface ILoyaltyProgramPurchasesHistoryService
{
    Task<Result<IEnumerable<LoyaltyProgramPurchase>, DomainError>> GetHistoryAsync();
}
