/*
 * Refit client for a customer's favorite products: add, delete, list, and the favorite fields.
 * Each call sends the user's token in the X-Token-CMD header alongside the fixed Authorization
 * header set on the interface.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Lanmerio.Common.Profile;

/// <summary>
/// Headers on the interface apply this Authorization header to every method below.
/// </summary>
[Headers("Authorization: Basic <BASIC_AUTH_CREDENTIALS>")]
public interface IFavoritesApi
{
    [Post("/customers/favorites:add")]
    Task<FavoritesDtos.AddDto> AddProduct([Header("X-Token-CMD")] string              cmdToken,
                                          [Body]                  FavoritesDtos.AddRequestDto body,
                                          CancellationToken                           cancellationToken = default);

    /// <summary>
    /// Sends a JSON body with a DELETE request, and uses the same request type as AddProduct.
    /// </summary>
    [Delete("/customers/favorites:delete")]
    Task<FavoritesDtos.DeleteDto> DeleteProduct([Header("X-Token-CMD")] string              cmdToken,
                                                [Body]                  FavoritesDtos.AddRequestDto body,
                                                CancellationToken                           cancellationToken = default);

    /// <summary>
    /// Fetches the list with POST so that the request body can carry the query options.
    /// </summary>
    [Post("/customers/favorites")]
    Task<FavoriteProductsDto> Favorites([Header("X-Token-CMD")] string                 cmdToken,
                                        [Body]                  FavoritesDtos.FavoritesRequestDto body,
                                        CancellationToken                               cancellationToken = default);

    /// <summary>
    /// The only call here without a body; only the token header and cancellation token are sent.
    /// </summary>
    [Get("/customers/favorite-fields")]
    Task<FavoritesDtos.FavoriteFieldsDto> FavoriteFields([Header("X-Token-CMD")] string cmdToken,
                                                         CancellationToken              cancellationToken = default);
}
