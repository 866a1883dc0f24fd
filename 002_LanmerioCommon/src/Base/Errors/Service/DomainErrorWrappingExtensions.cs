using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Base.Errors.Service
{
    public static class DomainErrorWrappingExtensions
    {
        /// <summary>
        /// Packs a domain error so it travels through the service Result channel; ToBaseDomainError unpacks it.
        /// </summary>
        public static ServiceError WrapIntoServiceError(this DomainError domainError)
        {
            return new PackagedDomainErrorServiceError(domainError);
        }
    }
}
