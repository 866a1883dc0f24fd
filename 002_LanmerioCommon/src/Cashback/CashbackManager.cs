/*
 * Fetches the signed-in customer's available cashback balance. It first loads the saved token from
 * ITokenService. If a profile is loaded, it then asks the cashback service for the balance by
 * account id. An error from either step is passed back as a DomainError result.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Models;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback
{
    public class CashbackManager : ICashbackManager
    {
        private readonly IUserContext _userContext;
        private readonly ICahsbackService _cahsbackService;
        private readonly ITokenService _tokenService;
        
        public CashbackManager(IUserContext userContext, ICahsbackService cahsbackService, ITokenService tokenService)
        {
            _userContext = userContext;
            _cahsbackService = cahsbackService;
            _tokenService = tokenService;
        }

        public async Task<Result<CashbackBalance, DomainError>> GetAwailableBalanceAsync()
        {
            // A failed token lookup stops here, and its error is returned unchanged; the profile
            // is never consulted.
            var token = await _tokenService.SavedToken80();
            if (token.IsFailure)
            {
                return Result.Failure<CashbackBalance, DomainError>(token.Error);
            }

            // Default outcome: when Profile is null the service call below is skipped, and this
            // UnknownError failure is returned.
            var result = Result.Failure<CashbackBalance, DomainError>(new UnknownError());
            
            // The service is called only when a profile is present, else the result is a failure;
            // MagentoAccountId identifies the customer to the balance endpoint.
            if (_userContext.Profile != null)
            {
                result = await _cahsbackService.GetAwailableCashbackBalanceAsync(token: token.Value.Token,  _userContext.Profile.MagentoAccountId);    
            }
            
            // The service result is re-wrapped instead of being returned directly; its value and
            // error pass through unchanged.
            if (result.IsFailure)
            {
                return Result.Failure<CashbackBalance, DomainError>(result.Error); 
            }
            
            return Result.Success<CashbackBalance, DomainError>(result.Value);
        }
    }
}
