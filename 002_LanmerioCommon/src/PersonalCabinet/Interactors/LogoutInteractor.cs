/*
 * Logs the user out on the server with the saved token. For a single-session logout it also logs
 * out the local user context and writes a user-action log entry.
 */
using System.Reactive;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Logs;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet.Interactors;

public class LogoutInteractor
{
    private readonly IUserContext _userContext;
    private readonly IPersonalCabinetService _personalCabinetService;
    private readonly ITokenService _tokenService;
    private readonly ILogService _logService;

    public LogoutInteractor(IUserContext userContext, IPersonalCabinetService personalCabinetService, ITokenService tokenService, ILogService logService)
    {
        _userContext = userContext;
        _personalCabinetService = personalCabinetService;
        _tokenService = tokenService;
        _logService = logService;
    }

    /// <summary>
    /// fromAll is forwarded to the service; when it is true, the server result is returned without
    /// touching the local context and without writing the log.
    /// </summary>
    public async Task<Result<Unit, DomainError>> Logout(bool fromAll = false)
    {
        var tokenResult = await _tokenService.SavedToken80().ConfigureAwait(false);
        if (tokenResult.IsFailure)
            return Result.Failure<Unit, DomainError>(tokenResult.Error);

        // Without a saved token this request is never made, and the token error is returned
        // instead.
        var result = await _personalCabinetService
            .Logout(tokenResult.Value.Token, fromAll, "", "", "");

        if (result.IsSuccess && !fromAll)
        {
            await _userContext.LogOut();

            // The entry records the token level, not the token value.
            _logService.LogInfo("Logout", $"Токен '{tokenResult.Value.TokenLevel}'", LogType.UserAction, SystemType.PersonalAccount);
        }
        return result;
    }
}
