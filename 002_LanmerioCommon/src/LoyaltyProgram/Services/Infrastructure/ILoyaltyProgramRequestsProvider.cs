/*
 * Declares the builders for loyalty request DTOs. Only the common request DTO is built
 * asynchronously and can fail with a DomainError. The enrollment and block DTOs are returned
 * directly, and plastic enrollment is built from the supplied card.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;

public interface ILoyaltyProgramRequestsProvider
{
    Task<Result<LoyaltyProgramCommonRequestDto, DomainError>> GetLoyaltyProgramRequestDto();

    LoyaltyCardRolloutDto GetVirtualCardEnrollmentDto();

    LoyaltyCardBlockDto GetLoyaltyCardBlockDto();

    LoyaltyCardRolloutDto GetPlasticCardEnrollmentDto(LoyaltyCardEntity card);
}
