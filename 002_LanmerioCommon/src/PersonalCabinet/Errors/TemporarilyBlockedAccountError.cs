/*
 * Marker DomainError subtype; callers distinguish it purely by its type.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.PersonalCabinet.Errors;
public class TemporarilyBlockedAccountError : DomainError
{
}
