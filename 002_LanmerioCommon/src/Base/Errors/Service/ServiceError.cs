/*
 * Base of all service errors: holds the causing exception and a message, and ToString prints the
 * runtime type name with both.
 */
using System;

namespace Lanmerio.Common.Base.Errors.Service
{
    public abstract class ServiceError : IServiceError
    {
        public Exception Exception { get; set; }

        public virtual string Message { get; set; }

        public override string ToString()
        {
            return $"{GetType()} Message [{Message}] Exception [{Exception}]";
        }
    }
}
