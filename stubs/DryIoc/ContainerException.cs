// Stand-in for the DryIoc package (not served by the registry): the error the container raises.
using System;

namespace DryIoc
{
    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
