/*
 * Marker service error for timeouts; carries only the base fields.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
    public class TimeoutError : ServiceError { }
}
