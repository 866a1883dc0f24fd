/*
 * Keeps an in-memory list of the user's cars backed by ICarsService. Each operation first prepares
 * the default flags locally, then sends the complete list to the service. On success it replaces
 * the cache with the list the service returns. If the call fails, the error is passed back and the
 * cache is not replaced.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Drive;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Drive
{
    public class CarsRepository : ICarsRepository
    {
        private readonly ICarsService _carsService;

        /// <summary>
        /// The cached list. It is refilled only through ReplaceRange with service results, so it
        /// reflects the last successful response.
        /// </summary>
        public ObservableRangeCollection<Car> Cars { get; private set; } = new();


        public CarsRepository(ICarsService carsService)
        {
            _carsService = carsService;
        }

        public async Task<Result<IEnumerable<Car>, DomainError>> GetCars(bool forceUpdate = false)
        {
            // Reads from the cache unless it is empty or a refresh is forced.
            if (Cars.Any() && !forceUpdate)
            {
                return Result.Success<IEnumerable<Car>, DomainError>(Cars);
            }

            var carResult = await _carsService.Cars();
            if (carResult.IsFailure)
            {
                return Result.Failure<IEnumerable<Car>, DomainError>(carResult.Error);
            }

            Cars.ReplaceRange(carResult.Value);
            return Result.Success<IEnumerable<Car>, DomainError>(Cars);
        }

        public async Task<Result<IEnumerable<Car>, DomainError>> SaveCar(Car newCar)
        {
            // Only one car may be the default, so adding a new default clears the flag on every
            // cached car.
            if (newCar.IsDefault)
            {
                foreach (var car in Cars)
                {
                    car.IsDefault = false;
                }
            }

            // This query is lazy: Concat appends newCar after the cached cars without copying
            // them. It is only turned into a list when the list is sent.
            var cars = Cars.Concat(Enumerable.Repeat(newCar, 1));
            if (cars.All(x => x.IsDefault is false))
            {
                // When no car is marked as default, the first car becomes the default. That is the
                // first cached car, or newCar if the cache is empty.
                cars.First().IsDefault = true;
            }

            var carResult = await _carsService.UpdateCars(cars.ToList());
            if (carResult.IsFailure)
            {
                return Result.Failure<IEnumerable<Car>, DomainError>(carResult.Error);
            }

            Cars.ReplaceRange(carResult.Value);
            return Result.Success<IEnumerable<Car>, DomainError>(Cars);
        }

        public async Task<Result<IEnumerable<Car>, DomainError>> UpdateCar(Car newCar)
        {
            if (newCar.IsDefault)
            {
                // newCar may be one of the cached cars itself, so it keeps its flag.
                foreach (var car in Cars)
                {
                    car.IsDefault = car == newCar;
                }
            }

            var cars = Cars.ToList();
            // Replaces the stored entry by matching Id. If newCar.Id is null, every cached car
            // with a null Id is removed as well.
            cars.RemoveAll(x => x.Id == newCar.Id);
            // The updated car is appended, so it moves to the end of the list that is sent.
            cars.Add(newCar);
            if (cars.All(x => x.IsDefault is false))
            {
                cars.First().IsDefault = true;
            }


            var carResult = await _carsService.UpdateCars(cars);
            if (carResult.IsFailure)
            {
                return Result.Failure<IEnumerable<Car>, DomainError>(carResult.Error);
            }

            Cars.ReplaceRange(carResult.Value);
            return Result.Success<IEnumerable<Car>, DomainError>(Cars);
        }
    }
}
