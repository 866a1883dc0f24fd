/*
 * Marker DomainError subtype with no members; its type alone carries meaning.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.PersonalCabinet.Errors;
public class AlreadyVerifiedPhoneError : DomainError
{
}
