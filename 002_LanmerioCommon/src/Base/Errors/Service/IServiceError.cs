/*
 * The common shape of a service error: the caught exception and a message.
 */
using System;

namespace Lanmerio.Common.Base.Errors.Service
{
    public interface IServiceError
    {
        Exception Exception { get; set; }

        string Message { get; set; }
    }
}
