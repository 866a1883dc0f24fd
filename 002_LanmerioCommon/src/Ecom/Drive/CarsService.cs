/*
 * Adapts ICarsApi into Car models. Each request runs through IRequestExecutor with a token at
 * level L80. The API's car DTOs are mapped with CarMapper, and failures are converted to
 * DomainError.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Drive
{
    public class CarsService : ICarsService
    {
        private readonly ICarsApi _api;
        private readonly IRequestExecutor _requestExecutor;


        public CarsService(ICarsApi api,
            IRequestExecutor requestExecutor)
        {
            _api = api;
            _requestExecutor = requestExecutor;
        }

        /// <summary>
        /// Fetches the user's cars. On success the DTO's car list is mapped to models; on failure
        /// the error goes through ToBaseDomainError.
        /// </summary>
        public async Task<Result<List<Car>, DomainError>> Cars()
        {
            return (await _requestExecutor
                .ExecuteWithToken(
                    (cancellationToken, tokenModel) => _api.Cars(tokenModel.Token, cancellationToken),
                    TokenLevel.L80)
                .ConfigureAwait(false))
                .Map(dto => dto.Cars.Select(x => CarMapper.ToModel(x)).ToList(),
                    error => error.ToBaseDomainError());
        }

        /// <summary>
        /// Sends the full list as one SetCarsRequest rather than a single change. It returns the
        /// list from the response, which the repository uses as its new cache.
        /// </summary>
        public async Task<Result<List<Car>, DomainError>> UpdateCars(List<Car> cars)
        {
            return (await _requestExecutor.ExecuteWithToken(
                    (cancellationToken, tokenModel) =>
                        _api.UpdateCars(tokenModel.Token,
                            new SetCarsRequest(cars.Select(x => CarMapper.ToDTO(x)).ToList()), cancellationToken),
                    TokenLevel.L80)
                .ConfigureAwait(false)).Map(dto => dto.Cars.Select(x => CarMapper.ToModel(x)).ToList(),
                error => error.ToBaseDomainError());
        }
    }
}
