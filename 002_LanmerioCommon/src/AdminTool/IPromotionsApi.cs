/*
 * Refit client for promotion lists: Promotions filters by region, store and segments and sends
 * Authorization and User-Agent headers, while ExtraPromotions takes the region in its URL template
 * and declares no User-Agent.
 */
using Lanmerio.Common.AdminTool.DTO;
using Refit;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool
{
    public interface IPromotionsApi
    {
        /// <summary>
        /// CollectionFormat.Multi repeats the key once per code, so two segments go out as
        /// segments=a&amp;segments=b.
        /// </summary>
        [Get("/promotions")]
        Task<List<PromotionDto>> Promotions([Header("Authorization")] string token,
            [Query, AliasAs("region_fias_id")] string fiasId,
            [Query, AliasAs("store_id")] string storeId,
            [Query(CollectionFormat.Multi), AliasAs("segments")] IEnumerable<string> segmentCodes,
            [Header("User-Agent")] string userAgent,
            CancellationToken cancellationToken = default);

        [Get("/extra-promotions?region_fias_id={fiasId}")]
        Task<List<ExtraPromotionDto>> ExtraPromotions([Header("Authorization")] string token,
            string fiasId,
            CancellationToken cancellationToken = default);
    }
}
