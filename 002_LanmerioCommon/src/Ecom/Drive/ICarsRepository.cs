/*
 * Car storage contract. GetCars, SaveCar and UpdateCar each return the resulting car list or a
 * DomainError, and Cars exposes an ObservableRangeCollection for binding.
 */
using Lanmerio.Common.Base;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using System.Collections.Generic;
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Ecom.Drive
{
    public interface ICarsRepository
    {
        Task<Result<IEnumerable<Car>, DomainError>> GetCars(bool forceUpdate = false);

        Task<Result<IEnumerable<Car>, DomainError>> SaveCar(Car car);

        Task<Result<IEnumerable<Car>, DomainError>> UpdateCar(Car car);

        ObservableRangeCollection<Car> Cars { get; }
    }
}
