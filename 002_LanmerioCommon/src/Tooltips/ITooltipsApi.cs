/*
 * Refit client that loads all tooltips from /prompts, sending the given token as the Authorization
 * header.
 */
using Refit;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Tooltips;

public interface ITooltipsApi {

    [Get("/prompts")]
    Task<List<TooltipDto>> Tooltips([Header("Authorization")] string token, CancellationToken cancellationToken = default);
}
