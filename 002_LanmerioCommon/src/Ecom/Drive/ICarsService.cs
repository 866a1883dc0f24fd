/*
 * Cars fetches the car list. UpdateCars sends a whole list and returns the resulting list or a
 * DomainError.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Drive
{
    public interface ICarsService
    {
        Task<Result<List<Car>, DomainError>> UpdateCars(List<Car> cars);

        Task<Result<List<Car>, DomainError>> Cars();
    }
}
