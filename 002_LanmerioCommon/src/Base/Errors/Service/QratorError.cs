/*
 * Marker service error subtype carrying only the base message and exception.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
	public class QratorError : ServiceError
    {
	}
}
