/*
 * Refit client that gets onboardings by merchant_id and segments, sending Authorization and
 * User-Agent headers; the segments key repeats once per code.
 */
using Lanmerio.Common.AdminTool.Onboardings.DTO;
using Refit;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool.Onboardings.Infrastructure
{
	public interface IOnboardingsAPI
	{
		[Get("/onboardings")]
		Task<List<OnboardingDTO>> Onboardings([Header("Authorization")] string token,            
            [Query, AliasAs("merchant_id")] string merchantId,
            [Query(CollectionFormat.Multi), AliasAs("segments")] IEnumerable<string> segmentCodes,
			[Header("User-Agent")] string userAgent,
			CancellationToken ct = default);
	}
}
