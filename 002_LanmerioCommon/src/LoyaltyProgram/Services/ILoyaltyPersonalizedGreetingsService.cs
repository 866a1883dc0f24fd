/*
 * Declares a lookup that turns a user's LoyaltyUserCategoriesEntity into a sequence of greeting
 * DTOs, or into a DomainError on failure.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public interface ILoyaltyPersonalizedGreetingsService
{
    Task<Result<IEnumerable<LoyaltyProgramGreetingDto>, DomainError>> GetGreetingAsync(
        LoyaltyUserCategoriesEntity userCategories);
}
