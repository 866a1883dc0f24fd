/*
 * Marks a call that ended through cancellation; carries only the base fields.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
    public class CancellationError : ServiceError { }
}
