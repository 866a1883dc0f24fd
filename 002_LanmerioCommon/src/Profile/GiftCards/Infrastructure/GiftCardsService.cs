/*
 * Fetches gift-card data by number and PIN through the request executor, which hands the Refit
 * call a token of level L80 and a cancellation token. A success passes the DTO through unchanged,
 * and a failure is converted with ToGiftCardError.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Profile.GiftCards.Errors;

namespace Lanmerio.Common.Profile.GiftCards.Infrastructure;

/// <summary>
/// Сервис подарочных карт
/// </summary>
public class GiftCardsService
{
    private readonly IRequestExecutor _requestExecutor;
    private readonly IGiftCardsApi _api;

    public GiftCardsService(IRequestExecutor requestExecutor, IGiftCardsApi api)
    {
        _requestExecutor = requestExecutor;
        _api = api;
    }

    public async Task<Result<GiftCardDataDTO, DomainError>> GiftCardData(string number, string pin) =>
        (await _requestExecutor.ExecuteWithToken(
            (ct, token) => _api.GiftCardData((string)token, number, pin, ct),
            TokenLevel.L80
        ).ConfigureAwait(false)).Map(dto => dto, error => error.ToGiftCardError());
}
