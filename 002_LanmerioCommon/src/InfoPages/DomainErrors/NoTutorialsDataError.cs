/*
 * A DomainError subtype with no members, distinguished only by its type.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.InfoPages.DomainErrors
{
    public class NoTutorialsDataError : DomainError
    {
    }
}
