/*
 * Declares a balance read that produces a LoyaltyCardEntity within the given timeout, or a
 * DomainError on failure.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Dtos.Balance;
using Lanmerio.Common.LoyaltyProgram.Mappers;
using Lanmerio.Common.LoyaltyProgram.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public interface ILoyaltyProgramBalanceService
{
    Task<Result<LoyaltyCardEntity, DomainError>> GetBalanceAsync(
        int timeout);
}
