/*
 * Fetches promotions and extra promotions from the promotions API and maps the DTOs to models,
 * turning service errors into domain errors. Each request first gets a UDID key from the
 * admin-tool authorizer, then calls the API, all under a 15-second Polly timeout. For regular
 * promotions whose deeplink points at a product, the product details are looked up so the GimaId
 * is filled in before mapping.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Extensions;
using CSharpFunctionalExtensions;
using Polly;
using System.Threading;

namespace Lanmerio.Common.AdminTool
{
    public class PromotionRepository : IPromotionRepository
    {
        private readonly IPromotionsApi _api;
        private readonly IAdminToolAuthorizer _authorizer;
        private readonly IProductsRepository _productsRepository;
        private readonly IEcomContext _ecomContext;
        private readonly IDeviceService _deviceService;

        public PromotionRepository(
            IPromotionsApi api,
            IAdminToolAuthorizer authorizer,
            IProductsRepository productsRepository,
            IEcomContext ecomContext,
            IDeviceService deviceService)
        {
            _api = api;
            _authorizer = authorizer;
            _productsRepository = productsRepository;
            _ecomContext = ecomContext;
            _deviceService = deviceService;
        }

        public async Task<Result<List<Promotion>, DomainError>> Promotions(string regionFiasId, string storeId, List<string> segments)
        {
            // TimeoutAsync(15) counts seconds and uses Polly's default optimistic strategy, which
            // only works if the token t reaches the authorizer and the API call. On expiry Polly
            // throws TimeoutRejectedException rather than returning a failed Result.
            var serviceResult = await Policy
              .TimeoutAsync(15)
              .ExecuteAsync(t => RequestPromotions(regionFiasId, storeId, segments, t), CancellationToken.None)
              .ConfigureAwait(false);

            if (serviceResult.IsSuccess)
            {
                // The product lookups run one after another and outside the timeout. A null
                // DeeplinkId is sent as an empty string, and the store is the active ecom store,
                // not the storeId argument. A failed lookup leaves that promotion's GimaId as it
                // was.
                foreach (var promotion in serviceResult.Value.Where(x => x.Deeplink == Deeplinks.DeeplinkType.Product))
                {
                    var productResult = await _productsRepository.GetProductDetailAsync(promotion.DeeplinkId ?? "", _ecomContext.ActiveStore.Id);
                    if (productResult.IsSuccess)
                    {
                        promotion.GimaId = productResult.Value.GimaId ?? "";
                    }
                }
            }

            // Mapping runs after the enrichment, so PromotionMapper sees the updated GimaId on
            // each DTO.
            return serviceResult.Map(dto => dto.Select(PromotionMapper.ToModel).ToList(), err => err.ToBaseDomainError());
        }

        public async Task<Result<List<ExtraPromotion>, DomainError>> ExtraPromotions(string regionFiasId)
        {
            return (await Policy
                .TimeoutAsync(15)
                .ExecuteAsync(t => RequestExtraPromotions(regionFiasId, t), CancellationToken.None).ConfigureAwait(false))
                        .Map(dto => dto.Select(PromotionMapper.ToModel).ToList(), err => err.ToBaseDomainError());
        }

        private async Task<Result<List<DTO.PromotionDto>, ServiceError>> RequestPromotions(string regionFiasId, string storeId, IEnumerable<string> segments, CancellationToken t)
        {
            // A failed UDID key returns its error straight away, and the API is not called.
            var udidKey = await _authorizer.UdidKey(t).ConfigureAwait(false);
            if(udidKey.IsFailure)
            {
                return Result.Failure<List<DTO.PromotionDto>, ServiceError>(udidKey.Error);
            }
            // The device build number and OS version go with every promotions request.
            return await _api.Promotions(udidKey.Value, regionFiasId, storeId, segments, _deviceService.BuildNumberAndOSVersion, t).CatchErrors().ConfigureAwait(false);
        }

        private async Task<Result<List<DTO.ExtraPromotionDto>, ServiceError>> RequestExtraPromotions(string regionFiasId, CancellationToken t)
        {
            var udidKey = await _authorizer.UdidKey(t).ConfigureAwait(false);
             if(udidKey.IsFailure)
            {
                return Result.Failure<List<DTO.ExtraPromotionDto>, ServiceError>(udidKey.Error);
            }
            return await _api.ExtraPromotions(udidKey.Value, regionFiasId, t).CatchErrors().ConfigureAwait(false);
        }
    }
}
