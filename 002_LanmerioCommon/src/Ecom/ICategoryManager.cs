/*
 * Gives the top categories as view models; failure comes back as a DomainError inside the Result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Home;

namespace Lanmerio.Common.Ecom;

public interface ICategoryManager
{
    Task<Result<List<CategoryItemViewModel>, DomainError>> GetTopCategories();
}
