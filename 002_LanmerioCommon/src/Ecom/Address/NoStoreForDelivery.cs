/*
 * Domain error with no members of its own, identified only by its type.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Ecom.Address
{
    public class NoStoreForDelivery : DomainError
    {
    }
}
