/*
 * Refit client with two parameterless GET calls, section visibility and informers; neither
 * declares an Authorization or User-Agent header.
 */
using Lanmerio.Common.AdminTool.DTO;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.AdminTool
{
	public interface IStampsApi
	{
		[Get("/section-visible")]
		Task<SectionVisibleDto> SectionVisible( CancellationToken cancellationToken = default);
		
		[Get("/informers")]
		Task<InformersDto> GetInformers( CancellationToken cancellationToken = default);
	}
}
