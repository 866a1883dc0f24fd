/*
 * Exception raised with only a message, which is passed straight to Exception.
 */
using System;

namespace Lanmerio.Common.Common
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}
