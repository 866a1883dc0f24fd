/*
 * Sends typed address text to the suggestions API, capped at 10 results and limited to the given
 * region FIAS ids. Each suggestion is mapped to a DeliveryAddress.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Addresses.DTO;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Addresses;

/// <summary>
/// Addresses that match typed text inside the given regions.
/// </summary>
public class SuggestAddressesUseCase
{
    private const int MaxSuggestions = 10;

    private readonly IAddressSuggestionsApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public SuggestAddressesUseCase(IAddressSuggestionsApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    /// <summary>
    /// A null region list is sent as an empty list. A null suggestions list in the response gives
    /// an empty result, not a failure.
    /// </summary>
    public async Task<Result<List<DeliveryAddress>, DomainError>> Execute(string query, List<string> regionFias)
    {
        var request = new SuggestRequest
        {
            Query = query,
            RegionFiasIds = regionFias ?? new List<string>(),
            Count = MaxSuggestions
        };

        // Map converts the success value and the error in one step. Service errors become base
        // domain errors through ToBaseDomainError.
        return (await _requestExecutor.Execute(ct => _api.Suggest(request, ct)).ConfigureAwait(false))
            .Map(response => (response.Suggestions ?? new List<Ecom.DTO.UserAddress>())
                    .Select(x => x.ToAddress())
                    .ToList(),
                error => error.ToBaseDomainError());
    }
}
