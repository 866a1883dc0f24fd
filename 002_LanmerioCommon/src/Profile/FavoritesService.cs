/*
 * Wraps the favorites HTTP API: adding and removing a product by its gima id, fetching the
 * favorites list in a chosen sort order, and fetching the available sort options. Each method
 * hands the request executor a delegate that forwards the executor-supplied argument t to the
 * matching IFavoritesApi call. The executor's result is then mapped, and its failures are turned
 * into DomainError through ToBaseDomainError. The nested DTO classes define the JSON bodies sent
 * and received, with the wire names set by JsonProperty.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;


namespace Lanmerio.Common.Profile
{
    public class FavoritesDtos
    {
        public class DeleteDto
        {
            [JsonProperty("errors")] public List<ErrorDto> Errors { get; set; }
        }

        public class AddDto
        {
            [JsonProperty("errors")] public List<ErrorDto> Errors { get; set; }
        }

        public class AddRequestDto
        {
            /// <summary>
            /// Serialized as gima_id; both the add and delete endpoints send this body.
            /// </summary>
            [JsonProperty("gima_id")] public string GimaId { get; set; }
        }

        public class FavoritesDto
        {
            [JsonProperty("items")] public List<ProductDto> Items { get; set; }
        }

        public class FavoritesRequestDto
        {
            [JsonProperty("field")] public string OrderField { get; set; }
            [JsonProperty("direction")] public string OrderDirection { get; set; }
        }

        public class FavoriteFieldsDto
        {
            /// <summary>
            /// Each SortDto pairs a display name with the field and direction strings that
            /// FavoritesRequestDto carries.
            /// </summary>
            [JsonProperty("sort")] public List<SortDto> Sorts { get; set; }

            [JsonProperty("errors")] public List<ErrorDto> Errors { get; set; }
        }

        public class SortDto
        {
            [JsonProperty("name")] public string Name { get; set; }

            [JsonProperty("field")] public string Field { get; set; }

            [JsonProperty("direction")] public string Direction { get; set; }
        }

        public class ErrorDto
        {
            [JsonProperty("code")] public string Code { get; set; }

            [JsonProperty("message")] public string Message { get; set; }
        }
    }

    public class FavoritesService(IFavoritesApi api, IRequestExecutor requestExecutor)
    {
        /// <summary>
        /// The Errors list inside a successful AddDto is not inspected here, so only failures
        /// reported by the executor become a DomainError.
        /// </summary>
        public async Task<Result<FavoritesDtos.AddDto, DomainError>> Add(string token, string gimaId) =>
            (await requestExecutor
                .Execute(async t => await api.AddProduct(token, new FavoritesDtos.AddRequestDto { GimaId = gimaId }, t))
                .ConfigureAwait(false))
            .Map(x => x, x => x.ToBaseDomainError());


        /// <summary>
        /// Removal reuses AddRequestDto because the delete endpoint takes the same gima_id body.
        /// </summary>
        public async Task<Result<FavoritesDtos.DeleteDto, DomainError>> Delete(string token, string gimaId) =>
            (await requestExecutor
                .Execute(async t => await api.DeleteProduct(token, new FavoritesDtos.AddRequestDto { GimaId = gimaId },
                    t))
                .ConfigureAwait(false))
            .Map(x => x, x => x.ToBaseDomainError());

        /// <summary>
        /// On success each ProductDto is converted with Map; if the response data or its items are
        /// null, the result is an empty list rather than a failure.
        /// </summary>
        public async Task<Result<List<Product>, DomainError>> Favorites(string token, string clientAccountId,
            string orderFields,
            string orderDirection) =>
            (await requestExecutor.Execute(async t => await
                api.Favorites(token, new FavoritesDtos.FavoritesRequestDto
                { OrderDirection = orderDirection, OrderField = orderFields }, t).ConfigureAwait(false)).ConfigureAwait(false)).Map(x => x.Data?.Items?.Select(p => p.Map()).ToList() ?? new List<Product>(), x => x.ToBaseDomainError());

        /// <summary>
        /// Returns the deserialized sort options unchanged, including any errors list they carry.
        /// </summary>
        public async Task<Result<FavoritesDtos.FavoriteFieldsDto, DomainError>> FavoriteFields(string token) =>
            (await requestExecutor
                .Execute(async t => await api.FavoriteFields(token, t)
                    .ConfigureAwait(false))
                .ConfigureAwait(false))
            .Map(x => x, x => x.ToBaseDomainError());
    }

}
