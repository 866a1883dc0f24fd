/*
 * Refit client for start-up calls: Initialize posts the device UdidPayload, and AppConfig fetches
 * settings with a caller-supplied Authorization header.
 */
using Lanmerio.Common.AdminTool.DTO;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool
{
    public interface IAdminToolApi
    {
        /// <summary>
        /// regionFiasId fills the region_fias_id placeholder in the path, while storeId goes out as
        /// a separate store_id query parameter.
        /// </summary>
        [Post("/initialize?region_fias_id={regionFiasId}")]
        Task<InitializationDto> Initialize([Body] UdidPayload udid,
            [Query, AliasAs("store_id")] string storeId,
            string regionFiasId,
            [Header("User-Agent")] string userAgent,
            CancellationToken cancellationToken = default);

        [Get("/app-config")]
        Task<AppConfigDto> AppConfig([Header("Authorization")] string token,
            [Header("User-Agent")] string userAgent,
            CancellationToken cancellationToken = default);
    }
}
