using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.DTO;
using Refit;

namespace Lanmerio.Common.Ecom
{
    /// <summary>
    /// The customer's cars for pickup by car; both calls act on the customer named by the
    /// X-Token-CMD header, and both answer with the whole list.
    /// </summary>
    [Headers("Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
    public interface ICarsApi
    {
        [Get("/lk/cars")]
        Task<CarsResponse> Cars(
            [Header("X-Token-CMD")] string token80,
            CancellationToken cancellationToken = default);

        [Put("/lk/cars")]
        Task<CarsResponse> UpdateCars(
            [Header("X-Token-CMD")] string token80,
            [Body] SetCarsRequest request,
            CancellationToken cancellationToken = default);
    }
}
