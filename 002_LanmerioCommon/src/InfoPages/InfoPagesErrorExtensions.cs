/*
 * Turns service-layer errors from info-page requests into domain errors. The "no data" error for
 * FAQ or tutorials maps to its info-pages domain counterpart, and every other error goes through
 * the shared ToBaseDomainError conversion.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.InfoPages.DomainErrors;
using Lanmerio.Common.InfoPages.ServiceErrors;

namespace Lanmerio.Common.InfoPages
{
    public static class InfoPagesErrorExtensions
    {
        public static DomainError ToNoFAQDataError(this ServiceError serviceError)
        {
            // The type is written as ServiceErrors.NoFaqDataError and the result as
            // InfoPages.DomainErrors.NoFaqDataError because both namespaces are imported and both
            // define a class with this name.
            return serviceError is ServiceErrors.NoFaqDataError
                ? new InfoPages.DomainErrors.NoFaqDataError()
                : serviceError.ToBaseDomainError();
        }

        public static DomainError ToNoTutorialsDataError(this ServiceError serviceError)
        {
            return serviceError is ServiceErrors.NoTutorialsDataError
                ? new InfoPages.DomainErrors.NoTutorialsDataError()
                : serviceError.ToBaseDomainError();
        }
    }
}
