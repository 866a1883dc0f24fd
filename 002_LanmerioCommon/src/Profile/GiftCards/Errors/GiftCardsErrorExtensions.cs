/*
 * Turns a ServiceError from the gift-card API into a domain error. Unsuccessful-status errors with
 * a GiftCardDataDTO body become GiftCardError, and anything else falls back to the generic
 * conversion.
 */
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Profile.GiftCards.Infrastructure;
using System;
using System.Net;

namespace Lanmerio.Common.Profile.GiftCards.Errors;

/// <summary>
/// Расширения для работы с ошибками для сервиса подарочных сертификатов
/// </summary>
public static class GiftCardsErrorExtensions
{
    /// <summary>
    /// Переводит <see cref="ServiceError"/> в <see cref="GiftCardError"/> попутно перекидывая кастомный текст домена 
    /// </summary>
    public static DomainError ToGiftCardError(this ServiceError serviceError)
    {
        try
        {
            if (serviceError is IUnsuccessfulStatusCodeError<GiftCardDataDTO> unsuccessfulStatusCode)
            {
                // For a 400 the message is the server's ErrorText and ErrorCode stays at -1. For
                // other statuses the transport message is kept and the code comes from the body,
                // or is -1 when there is no body.
                return unsuccessfulStatusCode.StatusCode == HttpStatusCode.BadRequest
                    ? new GiftCardError
                    {
                        Message = unsuccessfulStatusCode.Content.ErrorText,
                        StatusCode = unsuccessfulStatusCode.StatusCode
                    }
                    : new GiftCardError
                    {
                        Message = unsuccessfulStatusCode.Message,
                        ErrorCode = unsuccessfulStatusCode.Content?.ErrorCode ?? -1,
                        StatusCode = unsuccessfulStatusCode.StatusCode
                    };
            }
        }
        catch (Exception e)
        {
            // If building the error throws, the exception is reported and control falls through to
            // the generic conversion.
            DevAnalytics.Report("Gift cart error", e);
        }

        return serviceError.ToBaseDomainError();
    }
}
