using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.InfoPages.DTO;
using Refit;

namespace Lanmerio.Common.InfoPages;

/// <summary>
/// Admin tool endpoints of info pages, FAQ and tutorials; token is the device's udid key.
/// </summary>
public interface IInfoPagesApi
{
    [Get("/info-pages")]
    Task<List<InfoResponseDto>> InfoPages([Header("Authorization")] string token,
        CancellationToken cancellationToken = default);

    [Get("/faq")]
    Task<List<FAQResponseDto>> FAQ([Header("Authorization")] string token,
        [Query, AliasAs("type")] FAQType type,
        CancellationToken cancellationToken = default);

    [Get("/tutorials")]
    Task<List<TutorialDto>> Tutorials([Header("Authorization")] string token,
        CancellationToken cancellationToken = default);
}
