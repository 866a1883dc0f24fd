/*
 * Refit client for the account address endpoint. GET reads the addresses, and PUT sends a
 * SetAddressRequest body. Both calls send the caller's token in X-Token-CMD along with the shared
 * Basic Authorization header.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using Refit;

namespace Lanmerio.Common.Ecom.Address
{
    [Headers("Authorization: Basic " + PreProd.BASIC_AUTH_TOKEN)]
    public interface IAddressApi
    {
        [Get("/lk/address")]
        Task<AddressesResponse> Addresses(
            [Header("X-Token-CMD")] string token80,
            CancellationToken cancellationToken = default);

        [Put("/lk/address")]
        Task<SetAddressResponse> UpdateAddress(
            [Header("X-Token-CMD")] string token80,
            [Body] SetAddressRequest request,
            CancellationToken cancellationToken = default);
    }
}
