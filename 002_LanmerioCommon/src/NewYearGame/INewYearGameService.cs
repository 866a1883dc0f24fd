/*
 * Declares a fetch of the game token as a string, with a DomainError on failure.
 */
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.NewYearGame;

public interface INewYearGameService
{
    Task<Result<string, DomainError>> NewYearGameToken();
}
