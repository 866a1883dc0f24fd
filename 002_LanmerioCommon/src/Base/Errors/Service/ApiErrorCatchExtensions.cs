/*
 * Turns the outcome of a Refit API call into a CSharpFunctionalExtensions Result, classifying any
 * thrown exception as one ServiceError subtype. CatchErrors awaits the call and sends any
 * exception to ExceptionToFailure, which gets the error from IdentifyServiceError. That method
 * unwraps Refit's transport wrapper, then runs ordered checks where the first match wins. HTTP
 * error responses (ApiException) get their body probed further: block-page detection, two known
 * response shapes, then parsing as T. Some paths have side effects through the static resolver,
 * such as logging and, for one error code, a logout request.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.Ecom.Cart.Errors;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DTO;
using DryIoc;
using Newtonsoft.Json;
using Refit;
using Resolve = Lanmerio.Common.DependencyInjection.DI;

namespace Lanmerio.Common.Base.Errors.Service
{
    public static class ApiErrorCatchExtensions
    {
        /// <summary>
        /// Awaiting inside the try turns a throw or a faulted or canceled task into a Failure,
        /// while a completed call becomes Success.
        /// </summary>
        public static async Task<CSharpFunctionalExtensions.Result<T, ServiceError>> CatchErrors<T>(this Task<T> apiCall) where T : class
        {
            try
            {
                return CSharpFunctionalExtensions.Result.Success<T, ServiceError>(await apiCall.ConfigureAwait(false));
            }
            catch (Exception ex)
            {
                return await ExceptionToFailure<T>(ex);
            }
        }

        /// <summary>
        /// Public so code that catches exceptions itself can build the same Failure; T only sets
        /// the Result's success type and the type an error body is parsed into.
        /// </summary>
        public static async Task<CSharpFunctionalExtensions.Result<T, ServiceError>> ExceptionToFailure<T>(this Exception @this)
            where T : class
        {
            var error = await IdentifyServiceError<T>(@this).ConfigureAwait(false);
            return CSharpFunctionalExtensions.Result.Failure<T, ServiceError>(error);
        }

        private static async Task<ServiceError> IdentifyServiceError<T>(Exception ex) where T : class
        {
            // Refit wraps what the send itself threw (no network, refused connection, ...) in an
            // ApiRequestException; the cases below classify that inner exception.
            if (ex is ApiRequestException { InnerException: { } transportException })
            {
                ex = transportException;
            }

            // Cases are tried top to bottom and the first match returns, so an exception fitting
            // several checks is reported by the earliest one; reordering changes the
            // classification.
            switch (ex)
            {
                case var _ when IsCertificateProblem(ex):
                    return new ConnectionError(ConnectionErrorType.UntrustedCertificate) { Exception = ex, Message = ex.Message };
                // Timeouts, as IsTimeoutException defines them, are reported as VpnError.
                case var _ when IsTimeoutException(ex):
                    return new VpnError() { Exception = ex, Message = ex.Message };
                // A JsonException means the response body did not match the expected shape,
                // reported as ApiContractError.
                case JsonException _:
                    return new ApiContractError() { Exception = ex, Message = ex.Message };
                case TaskCanceledException _:
                    return new CancellationError() { Exception = ex, Message = ex.Message };
                case NetworkChangedException _:
                    return new ConnectionError(ConnectionErrorType.NetworkChangedError) { Exception = ex, Message = ex.Message };
                // Refit's ApiException carries an error status and body. Each parse attempt below
                // sits in its own try, so a body of another shape just falls through to the next
                // check.
                case ApiException apiException:
            
                    // Checked first; a match is logged and reported as a connection problem
                    // without any body parsing.
                    if (IsQratorError(apiException))
                    {
                        Resolve.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ILogService>().LogInfo(nameof(ApiErrorCatchExtensions), "Ошибка Qrator", LogType.ApiRequest, SystemType.MobileApp);
                        return new ConnectionError(ConnectionErrorType.QratorError) { Exception = ex, Message = ex.Message };
                    }
                    try
                    {
                        var timeSlot = await apiException.GetContentAsAsync<ExpiredTimeSlotResponseDto>().ConfigureAwait(false);
                        // Only the first error in the list is inspected, and its message must
                        // equal one of the two fixed missing delivery-date or pickup-date texts
                        // exactly.
                        var timeSlotError = timeSlot?.Errors?.FirstOrDefault();
                        if (timeSlotError != null && (timeSlotError.Message == "Не заполнена дата доставки" ||
                                                      timeSlotError.Message == "Не заполнена дата самовывоза"))
                        {
                            // Message here is the raw response body, unlike the generic case
                            // further down.
                            return new UnsuccessfulStatusCodeError<ExpiredTimeSlotResponseDto>(apiException.StatusCode, apiException.Content, timeSlot) { Exception = ex, Message = apiException.Content };
                        }
                    }
                    catch
                    {
                        /* ignored */
                    }
                    try
                    {
                        var genericError = await apiException.GetContentAsAsync<GenericError>().ConfigureAwait(false);
                        // For code 102 the call logs, asks the logout service for a logout, and
                        // still returns the parsed body as the error.
                        if (genericError?.Error == 102)
                        {
                            Resolve.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ILogService>().LogInfo(nameof(ApiErrorCatchExtensions), "Токен 80 истек. Логаут", LogType.ApiRequest, SystemType.PersonalAccount);
                            Resolve.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<Common.ILogoutService>().RequestForLogoutDueTokenFailure();
                            return new UnsuccessfulStatusCodeError<GenericError>(apiException.StatusCode, apiException.Content,
                                genericError) { Exception = ex, Message = apiException.Content };
                        }
                    }
                    catch
                    {
                        /* ignored */
                    }

                    // Stays null if the body is empty or not valid T, so Content of the resulting
                    // error may be null.
                    T content = null;
                    
                    try
                    {
                        content = await apiException.GetContentAsAsync<T>().ConfigureAwait(false);
                    }
                    catch
                    {
                        /* ignored */
                    }
                    
                    // The initializer runs after the constructor, so Message ends up as the
                    // exception message even though the base constructor set it to a non-blank
                    // body; the body stays in HttpMessage.
                    var unsuccessfulError = new UnsuccessfulStatusCodeError<T>(apiException.StatusCode, apiException.Content, content) { Exception = ex, Message = ex.Message };

                    // A 403 that was not a block page becomes VpnError, apart from the case
                    // IsVpnException exempts.
                    if (IsVpnException(unsuccessfulError))
                    {
                        return new VpnError() { Exception = ex, Message = ex.Message };
                    }

                    return unsuccessfulError;
                // Network reachability is checked first, so with no network access every remaining
                // exception becomes NoInternet, whatever its type.
                default:
                    ServiceError serviceError;
                    if (Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.None)
                    {
                        serviceError = new ConnectionError(ConnectionErrorType.NoInternet) { Exception = ex, Message = ex.Message };
                    }
                    else if (IsHostConnectionException(ex))
                    {
                        serviceError = new ConnectionError(ConnectionErrorType.HostConnectionProblem) { Exception = ex, Message = ex.Message };
                    }
                    else
                    {
                        serviceError = new UnknownServiceError() { Exception = ex, Message = ex.Message };
                    }
                    serviceError.Exception = ex;
                    return serviceError;
            }
        }
        
        /// <summary>
        /// True for a WebException, either direct or one level inner, with TrustFailure status, or
        /// for any message containing the case-sensitive text "pinning failure".
        /// </summary>
        private static bool IsCertificateProblem(Exception ex)
        {
            var webException = ex as WebException ?? ex.InnerException as WebException;
            return webException?.Status == WebExceptionStatus.TrustFailure || ex.Message?.Contains("pinning failure") == true;
        }
        
        /// <summary>
        /// Any 403 UnsuccessfulStatusCodeError counts, except an AppConfigDto body whose first
        /// error code is update_required; that one stays an UnsuccessfulStatusCodeError so its
        /// parsed body reaches the caller.
        /// </summary>
        private static bool IsVpnException(ServiceError serviceError)
        {
            if (serviceError is UnsuccessfulStatusCodeError<AppConfigDto> unsuccessfulError)
            {
                var content = unsuccessfulError.Content;
                if (unsuccessfulError.StatusCode == HttpStatusCode.Forbidden &&
                    content != null && content.Errors.Count > 0 &&
                    content.Errors.First().Code == "update_required")
                {
                    return false;
                }
            }

            return serviceError is UnsuccessfulStatusCodeError { StatusCode: HttpStatusCode.Forbidden };
        }
        
        /// <summary>
        /// Either an HttpRequestException whose message contains 502 or 503, or a WebException
        /// (direct or one level inner) with a DNS, connect, TLS or proxy failure status.
        /// </summary>
        private static bool IsHostConnectionException(Exception ex)
        {
            if (ex is HttpRequestException httpRequestException)
            {
                if (httpRequestException.Message.Contains("502") || httpRequestException.Message.Contains("503"))
                {
                    return true;
                }
            }

            var webException = ex as WebException ?? ex.InnerException as WebException;
            return webException?.Status == WebExceptionStatus.NameResolutionFailure ||
                   webException?.Status == WebExceptionStatus.ConnectFailure ||
                   webException?.Status == WebExceptionStatus.SecureChannelFailure ||
                   webException?.Status == WebExceptionStatus.ProxyNameResolutionFailure ||
                   webException?.Status == WebExceptionStatus.RequestProhibitedByProxy;
        }

        /// <summary>
        /// Matches any OperationCanceledException and Polly's TimeoutRejectedException. It also
        /// matches an HttpRequestException whose message contains lowercase "timeout" or that wraps
        /// a WebException with RequestCanceled or Timeout status.
        /// </summary>
        private static bool IsTimeoutException(Exception ex)
        {
            if (ex is OperationCanceledException || ex is Polly.Timeout.TimeoutRejectedException)
                return true;

            if (ex is HttpRequestException httpRequestException)
            {
                if (httpRequestException.Message.Contains("timeout"))
                    return true;

                if (httpRequestException.InnerException is WebException webEx && (webEx.Status == WebExceptionStatus.RequestCanceled || webEx.Status == WebExceptionStatus.Timeout))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Detects a block page: a 403 whose non-empty body contains any marker phrase under
        /// OrdinalIgnoreCase. Other statuses or an empty body return false without reading the
        /// content.
        /// </summary>
        private static bool IsQratorError(ApiException apiException)
        {
            if (apiException.StatusCode is HttpStatusCode.Forbidden)
            {
                if (apiException.HasContent)
                {
                    var htmlIndications = new[]
                    {
                        "Доступ к сайту",
                        "обратитесь к администрации сайта",
                        "Try accessing the site",
                        "is forbidden",
                        "Guru meditation"
                    };
                    var content = apiException.Content;
                    if (htmlIndications.Any(indication => content.ContainsIgnoreCase(indication, StringComparison.OrdinalIgnoreCase)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
