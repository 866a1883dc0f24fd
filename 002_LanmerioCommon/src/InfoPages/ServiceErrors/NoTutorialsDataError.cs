/*
 * Service error for a request that returned no tutorial data.
 */
using Lanmerio.Common.Base.Errors.Service;

namespace Lanmerio.Common.InfoPages.ServiceErrors;

public class NoTutorialsDataError : ServiceError
{
    public NoTutorialsDataError()
    {
    }
}
