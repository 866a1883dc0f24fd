/*
 * Refit client that posts the device UdidPayload to /udid and returns a UdidDto.
 */
using Lanmerio.Common.AdminTool.DTO;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool
{
	public interface IAuthApi
	{
		[Post("/udid")]
		Task<UdidDto> Udid([Body] UdidPayload udid, CancellationToken cancellationToken = default);
	}
}
