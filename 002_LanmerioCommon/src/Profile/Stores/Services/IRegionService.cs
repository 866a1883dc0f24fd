/*
 * Loads regions as DTOs wrapped in a Result with DomainError.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Profile.Stores.Dto;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.Stores.Services;

public interface IRegionService
{
    Task<Result<List<FullRegionDto>, DomainError>> GetRegionAsync();
}
