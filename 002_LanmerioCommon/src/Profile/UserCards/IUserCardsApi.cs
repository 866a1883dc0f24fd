/*
 * Refit client for saved payment card tokens: list, create with validation, and delete.
 */
using Lanmerio.Common.Profile.UserCards.DTO;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile.UserCards;

public interface IUserCardsApi
{
    /// <summary>
    /// The magentoAccountId parameter fills the customerId query value in the route.
    /// </summary>
    [Get("/getTokenList?customerId={magentoAccountId}")]
    Task<TokenListResponseDto> Tokens(string            magentoAccountId,
                                      CancellationToken cancellationToken = default);

    /// <summary>
    /// Creation and deletion send their data in a JSON body, not in the route.
    /// </summary>
    [Post("/createTokenValidate")]
    Task<CreateTokenResponseDto> CreateTokenValidate([Body]  CreateTokenRequestDto requestDto,
                                                     CancellationToken             cancellationToken = default);

    [Post("/deleteToken")]
    Task<DeleteTokenResponseDto> DeleteToken([Body] DeleteTokenRequestDto request,
                                             CancellationToken            cancellationToken = default);
}
