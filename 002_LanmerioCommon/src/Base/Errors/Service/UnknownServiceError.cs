/*
 * Fallback service error for exceptions no other classification matched.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
    public class UnknownServiceError : ServiceError { }
}
