/*
 * Converts a service-layer error into the domain error that view models receive, choosing the case
 * by the error's runtime type.
 */
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;

namespace Lanmerio.Common.Base.Errors
{
    /// <summary>
    /// Maps the transport errors of the services to the errors the view models show.
    /// </summary>
    public static class BaseServiceToBaseDomainErrorExtensions
    {
        public static DomainError ToBaseDomainError(this ServiceError serviceError)
        {
            switch (serviceError)
            {
                // A domain error packed by WrapIntoServiceError is returned as it is carried, not
                // wrapped again, so it keeps its own subclass.
                case PackagedDomainErrorServiceError packaged:
                    return packaged.DomainError;
                case Service.ConnectionError connectionError:
                    return new Domain.ConnectionError(connectionError.Type) { Message = connectionError.Message };
                case Service.CancellationError cancellationError:
                    return new Domain.CancellationError { Message = cancellationError.Message };
                case VpnError vpnError:
                    return new DisableVpnError { Message = vpnError.Message };
                // Any other type, and also a null error, becomes an UnknownError. A null input
                // matches no type pattern, and the null-conditional then leaves Message null
                // instead of throwing.
                default:
                    return new UnknownError { Message = serviceError?.Message };
            }
        }
    }
}
