/*
 * Service error for a request that returned no FAQ data.
 */
using Lanmerio.Common.Base.Errors.Service;

namespace Lanmerio.Common.InfoPages.ServiceErrors;

public class NoFaqDataError : ServiceError
{
    public NoFaqDataError()
    {
    }
}
