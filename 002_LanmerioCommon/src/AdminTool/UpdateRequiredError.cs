/*
 * Domain error carrying only a caller-supplied message about a required update.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.AdminTool;

public class UpdateRequiredError : DomainError
{
    public UpdateRequiredError(string message)
    {
        Message = message;
    }
}
