/*
 * Translates failures from personal-cabinet calls into domain errors. Each method first checks
 * whether the failure is an unsuccessful status-code error whose body has the DTO type of that
 * call. It then switches on the body's numeric Error code, and codes it does not list, or a
 * missing body, become UnknownError. Any other failure goes to ToBaseDomainError, so callers pick
 * the method that matches the request they made.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.Common.PersonalCabinet.Errors;

namespace Lanmerio.Common.PersonalCabinet;

public static class PersonalCabinetErrorExtensions
{
    /// <summary>
    /// Login and token mapping. For example, a body with Error 306 gives
    /// TemporarilyBlockedAccountError carrying the server's Message, and 302 and 322 both give
    /// IncorrectLoginOrPasswordError.
    /// </summary>
    public static DomainError ToGetTokenError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<TokenDto> error)
        {
            // A null Content makes the key null, which only the discard arm matches, so the arms
            // that read error.Content.Message run only when Content is non-null.
            DomainError domainError = error.Content?.Error switch
            {
                302 => new IncorrectLoginOrPasswordError { Message = error.Content.Message },
                303 => new IncorrectPinError(),
                304 => new ExpiredPinError(),
                305 => new BlockedAccountError(),
                306 => new TemporarilyBlockedAccountError { Message = error.Content.Message },
                322 => new IncorrectLoginOrPasswordError { Message = error.Content.Message },
                _ => new UnknownError()
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToUpdateProfileError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<BasePersonalCabinetResponseDto> error)
        {
            // Codes not listed here get a fixed user-facing message instead of the server's text.
            DomainError domainError = error.Content?.Error switch
            {
                202 => new EmailOfAnotherAccountError { Message = error.Content.Message },
                203 => new AccountError { Message = error.Content.Message },
                300 => new UnregisteredUserError { Message = error.Content.Message },
                _ => new UnknownError { Message = "Упс! Что-то пошло не так." }
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToProfileByDeviceError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<TokenDto> error)
        {
            // The switch has only a discard arm, so every status-code error with a TokenDto body
            // becomes UnknownError, whatever its code.
            var domainError = error.Content?.Error switch
            {
                _ => new UnknownError()
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToValidateTokenError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<ValidateTokenDto> error)
        {
            // As above, any code maps to UnknownError.
            var domainError = error.Content?.Error switch
            {
                _ => new UnknownError()
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToCheckAccountError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<BasePersonalCabinetResponseDto> error)
        {
            // Only 402 is recognised, and it maps to IncorrectLoginOrPasswordError without the
            // server's message.
            DomainError domainError = error.Content?.Error switch
            {
                402 => new IncorrectLoginOrPasswordError(),
                _ => new UnknownError()
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToBeginVerifyPhoneError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<BasePersonalCabinetResponseDto> error)
        {
            DomainError domainError = error.Content?.Error switch
            {
                201 => new PhoneOfAnotherAccountError(),
                _ => new UnknownError()
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToVerifyPhoneError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<BasePersonalCabinetResponseDto> error)
        {
            // Codes 201, 303 and 304 are shared with the begin-verify and token mappings, so the
            // same numeric code gives the same error type across these calls.
            DomainError domainError = error.Content?.Error switch
            {
                201 => new PhoneOfAnotherAccountError(),
                301 => new AlreadyVerifiedPhoneError(),
                303 => new IncorrectPinError(),
                304 => new ExpiredPinError(),
                _ => new UnknownError()
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToRecoverPasswordError(this ServiceError serviceError)
    {
        // This tests the concrete UnsuccessfulStatusCodeError class rather than the interface the
        // other methods test. A failure that only implements IUnsuccessfulStatusCodeError for this
        // DTO therefore falls through to ToBaseDomainError.
        if (serviceError is UnsuccessfulStatusCodeError<RecoverPasswordResponseDto> error)
        {
            DomainError domainError = error.Content?.Error switch
            {
                402 => new NonexistentEmailPasswordRecoveryError { Message = error.Content?.Message },
                _ => new UnknownError { Message = error.Content?.Message }
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }

    public static DomainError ToChangePasswordError(this ServiceError serviceError)
    {
        if (serviceError is IUnsuccessfulStatusCodeError<PasswordExistResponseDto> error)
        {
            // Every arm, including the default, forwards the server's Message, which stays null
            // when Content is null.
            DomainError domainError = error.Content?.Error switch
            {
                102 => new TokenValidationError { Message = error.Content?.Message },
                103 => new LowLevelToken { Message = error.Content?.Message },
                302 => new IncorrectLoginOrPasswordError { Message = error.Content?.Message },
                _ => new UnknownError { Message = error.Content?.Message }
            };
            return domainError;
        }

        return serviceError.ToBaseDomainError();
    }
}
