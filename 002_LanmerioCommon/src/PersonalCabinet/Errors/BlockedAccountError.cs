/*
 * Marker DomainError subtype; handlers identify it only by its type.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.PersonalCabinet.Errors;

public class BlockedAccountError : DomainError
{
}
