/*
 * Marker DomainError subtype; the error handler maps it to a snackbar.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.PersonalCabinet.Errors;
public class ExpiredPinError : DomainError
{
}
