/*
 * Wraps a DomainError so it can travel where a ServiceError is expected.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Base.Errors.Service
{
    public class PackagedDomainErrorServiceError : ServiceError
    {
        public DomainError DomainError { get; }

        public PackagedDomainErrorServiceError(DomainError domainError)
        {
            DomainError = domainError;
        }
    }
}
