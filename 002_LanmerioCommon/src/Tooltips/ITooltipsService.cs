/*
 * Service-level tooltip source, returning a Tooltip array or a DomainError.
 */
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;
using System.Threading.Tasks;

namespace Lanmerio.Common.Tooltips;

public interface ITooltipsService
{
    Task<Result<Tooltip[], DomainError>> GetTooltips();
}
