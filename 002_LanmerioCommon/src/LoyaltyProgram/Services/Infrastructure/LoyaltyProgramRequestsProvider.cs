/*
 * Builds request DTOs for the loyalty program API from the saved token and the current user's
 * profile. The common request pairs the access token with a fixed source code. The virtual and
 * plastic card rollout DTOs share one base built from the profile's names and birth date, and the
 * plastic variant adds the card number and CVC.
 */
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;

public class LoyaltyProgramRequestsProvider : ILoyaltyProgramRequestsProvider
{
    private readonly ITokenService _tokenService;
    private readonly IUserContext _userContext;
    private readonly string _mobileSideSourceCode = "1";

    public LoyaltyProgramRequestsProvider(
        ITokenService tokenService,
        IUserContext userContext)
    {
        _tokenService = tokenService;
        _userContext = userContext;
    }

    /// <summary>
    /// When no token can be obtained, this returns the token service's error. Otherwise it returns
    /// the token string together with the fixed source code.
    /// </summary>
    public async Task<Result<LoyaltyProgramCommonRequestDto, DomainError>> GetLoyaltyProgramRequestDto()
    {
        var tokenResult = await _tokenService.SavedToken80();

        if (tokenResult.IsFailure)
        {
            return Result.Failure<LoyaltyProgramCommonRequestDto, DomainError>(tokenResult.Error);
        }

        return Result.Success<LoyaltyProgramCommonRequestDto, DomainError>(
            new LoyaltyProgramCommonRequestDto 
            {
                AccessToken = tokenResult.Value.Token,
                Source = _mobileSideSourceCode
            });
    }
    
    public LoyaltyCardRolloutDto GetVirtualCardEnrollmentDto()
    {
        return GetBasicRolloutDto();
    }

    /// <summary>
    /// Always marked as non-fraud, with a fixed Russian reason text.
    /// </summary>
    public LoyaltyCardBlockDto GetLoyaltyCardBlockDto()
    {
        return new LoyaltyCardBlockDto
        {
            Fraud = false,
            Reason = "Заблокирована клиентом"
        };
    }

    public LoyaltyCardRolloutDto GetPlasticCardEnrollmentDto(LoyaltyCardEntity card)
    {
        var dto = GetBasicRolloutDto();

        dto.CardNumber = card.CardNumber;
        dto.CvcCode = card.Cvc;

        return dto;
    }
    
    private LoyaltyCardRolloutDto GetBasicRolloutDto()
    {
        var dto = new LoyaltyCardRolloutDto
        {
            FirstName = _userContext.Profile?.FirstName
        };
        
        // LastName carries one character only. It is the first letter of the last name (Smith
        // gives S) or, when the last name is blank, the first letter of the first name. With no
        // profile, the whole chain yields null.
        dto.LastName = !string.IsNullOrWhiteSpace(_userContext.Profile?.LastName) 
            ? _userContext.Profile?.LastName.ToArray().FirstOrDefault().ToString() 
            : _userContext.Profile?.FirstName?.ToArray().FirstOrDefault().ToString();

        // Formatted as yyyy-MM-dd. It is null when there is no profile or no birthday.
        dto.BirthDate = _userContext.Profile?.Birthday?.ToString("yyyy-MM-dd");
        dto.Permissions = new LoyaltyCardRolloutPermissionsDto();
        
        return dto;
    }
}
