using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.NewYearGame;

/// <summary>
/// Asks the profile service for the game session id with the saved level-80 token; a token
/// failure is returned as is, without a request.
/// </summary>
public class NewYearGameService : INewYearGameService
{
    private readonly IPersonalCabinetApi _api;
    private readonly ITokenService _tokenService;
    private readonly IRequestExecutor _requestExecutor;

    public NewYearGameService(IPersonalCabinetApi api, ITokenService tokenService, IRequestExecutor requestExecutor)
    {
        _api = api;
        _tokenService = tokenService;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<string, DomainError>> NewYearGameToken()
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<string, DomainError>(tokenResult.Error);
        }

        var result = await _requestExecutor.Execute(
            ct => _api.NewYearGameToken(tokenResult.Value.Token, ct)).ConfigureAwait(false);

        return result.MapError(err => err.ToBaseDomainError());
    }
}
