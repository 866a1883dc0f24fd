/*
 * Turns personal-cabinet domain errors into snackbar messages through the injected info message
 * service. HandleError relies on TryHandleError and adds a generic fallback, so callers that want
 * to handle other error types themselves should call TryHandleError first.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;

namespace Lanmerio.Common.PersonalCabinet.Errors;

public class DefaultPersonalCabinetErrorHandler
{
    private readonly IInfoMessageService _infoMessageService;

    public DefaultPersonalCabinetErrorHandler(IInfoMessageService infoMessageService)
    {
        _infoMessageService = infoMessageService;
    }

    /// <summary>
    /// Shows a fixed error snackbar and returns true for PhoneOfAnotherAccountError,
    /// ConnectionError, ExpiredPinError and UnknownError. Any other type, or null, returns false
    /// and shows nothing.
    /// </summary>
    public bool TryHandleError(DomainError domainError)
    {
        switch (domainError)
        {
            case PhoneOfAnotherAccountError:
                _infoMessageService.ShowSnackbar("Пользователь с таким номером уже существует", SnackbarImage.Error, 0);
                return true;
            case ConnectionError:
                _infoMessageService.ShowSnackbar("Нет соединения с интернетом", SnackbarImage.Error, 0);
                return true;
            case ExpiredPinError:
                _infoMessageService.ShowSnackbar("Ваш код устарел", SnackbarImage.Error, 0);
                return true;
            case UnknownError:
                _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже", SnackbarImage.Error, 0);
                return true;
        }

        return false;
    }

    /// <summary>
    /// Falls back to the same generic text used for UnknownError, so each call shows exactly one
    /// snackbar.
    /// </summary>
    public void HandleError(DomainError error)
    {
        if (!TryHandleError(error))
            _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже", Common.SnackbarImage.Error, 0);
    }
}
