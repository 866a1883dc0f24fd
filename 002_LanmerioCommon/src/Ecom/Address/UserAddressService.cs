/*
 * Reads and sets the user's current delivery address through the address API. Each call runs
 * through the request executor with a level-80 token, whose value is passed to the API as token80.
 * The outcome becomes a Result: success carries the domain value, and failure is turned into a
 * DomainError. Reading takes the first address in the response; writing marks the address as
 * default before sending it.
 */
using System.Reactive;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Address;

public class UserAddressService : IUserAddressService
{
    private readonly IAddressApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public UserAddressService(IAddressApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    /// <summary>
    /// A success whose value is null is a normal outcome when the user has no address, so callers
    /// must check the value as well as the Result.
    /// </summary>
    public async Task<Result<DeliveryAddress, DomainError>> CurrentAddress()
    {
        return (await _requestExecutor
                            .ExecuteWithToken(
                                              async (cancellationToken, tokenModel) =>
                                              {
                                                  return await _api.Addresses(token80: tokenModel.Token,
                                                                              cancellationToken: cancellationToken)
                                                                   .ConfigureAwait(false);
                                              }, TokenLevel.L80)
                            .ConfigureAwait(false))
               .Map(dto =>
                    {
                        // Only the first entry is used and the rest of the list is ignored. An
                        // empty list does not fail the Result; it succeeds with
                        // default(DeliveryAddress), which is a null reference, as the suppressed
                        // warning shows.
                        var dtoAddress = dto.Addresses.FirstOrDefault();
                        if (dtoAddress is null)
                        {
                            //Это реально так (Иначе ниже будет краш на крашлитикс).
                            #pragma warning disable CS8603 // Possible null reference return.
                            return default(DeliveryAddress);
                            #pragma warning restore CS8603 // Possible null reference return.
                        }

                        return dtoAddress.ToAddress();
                    },
                          error => error.ToBaseDomainError());
    }

    public async Task<Result<Unit, DomainError>> UpdateCurrentAddress(DeliveryAddress address)
    {
        var addressDto = address.ToUserAddress();
        // The request always sends the address flagged as default, whatever flag the converted DTO
        // carried.
        addressDto.IsDefault = true;

        // The response body is discarded: success becomes Unit.Default, and failure becomes a
        // DomainError through ToBaseDomainError.
        return (await _requestExecutor.ExecuteWithToken(async (cancellationToken, tokenModel) =>
                                                        {
                                                            return await _api.UpdateAddress(
                                                                                            token80: tokenModel.Token,
                                                                                            request:
                                                                                            new SetAddressRequest(addressDto),
                                                                                            cancellationToken:
                                                                                            cancellationToken)
                                                                             .ConfigureAwait(false);
                                                        }, TokenLevel.L80)
                               .ConfigureAwait(false)
               ).Map(_ => Unit.Default, error => error.ToBaseDomainError());
    }
}
