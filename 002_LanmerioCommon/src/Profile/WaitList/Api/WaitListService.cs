/*
 * Thin wrappers over the wait-list API. Each method builds its request DTO from plain arguments
 * and runs the call through the request executor, passing both the caller's token and the
 * executor's own token argument. On success it returns the response DTO unchanged; on failure it
 * returns the error converted by ToBaseDomainError. No state is kept between calls.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile.WaitList.Api
{
    public class WaitListService
    {
        private readonly IWaitListApi _api;
        private readonly IRequestExecutor _requestExecutor;
        public WaitListService(IWaitListApi api, IRequestExecutor requestExecutor)
        {
            _api = api;
            _requestExecutor = requestExecutor;
        }
        public async Task<Result<WaitListDtos.AddDto, DomainError>> Add(string token, int gimaId, int storeId)
        {
           // The identity mapping on success hands AddDto, with its refreshed counts and id list,
           // straight to the caller.
           return (await _requestExecutor
                .Execute(t => _api.AddProduct(token, new WaitListDtos.AddRequestDto() {GimaId =gimaId, StoreId= storeId }, t))
                .ConfigureAwait(false))
                .Map(x => x, x => x.ToBaseDomainError());
        }

        public async Task<Result<WaitListDtos.DeleteDto, DomainError>> Delete(string token, int gimaId)
        {
            return (await _requestExecutor
                .Execute(t => _api.DeleteProduct(token, new WaitListDtos.DeleteRequestDto() { GimaId = gimaId }, t))
                .ConfigureAwait(false))
                .Map(x => x, x => x.ToBaseDomainError());
        }

        /// <summary>
        /// Arguments are copied into the request as given, and a null category is passed through.
        /// </summary>
        public async Task<Result<WaitListDtos.WaitListProductsDto, DomainError>> WaitListProducts(string token, int storeId, bool onlyActive, string category)
        {
            return (await _requestExecutor
                .Execute(t => _api.WaitListProducts(token, new WaitListDtos.WaitListRequestDto() { StoreId = storeId, OnlyActive = onlyActive, Category = category }, t))
                .ConfigureAwait(false))
                .Map(x => x, x => x.ToBaseDomainError());
        }

        /// <summary>
        /// Only the store id is sent; the response carries the notification flag and the product.
        /// </summary>
        public async Task<Result<WaitListDtos.NotificationResponseDto, DomainError>> GetNotification(string token, int storeId)
        {
            return (await _requestExecutor
                .Execute(t => _api.GetNotification(token, new WaitListDtos.NotificationRequestDto() { StoreId = storeId }, t))
                .ConfigureAwait(false))
                .Map(x => x, x => x.ToBaseDomainError());
        }
    }
}
