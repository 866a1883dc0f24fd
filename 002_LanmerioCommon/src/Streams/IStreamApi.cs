/*
 * Refit client that fetches the stream block from the v3 streams endpoint, sending applicationId
 * as a query parameter.
 */
using Refit;
using static Lanmerio.Common.Streams.StreamsDtos;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Streams;

public interface IStreamApi {
    [Get("/v3/streams")]
    Task<StreamBlockDto> GetStreams([AliasAs("applicationId")] string applicationId, CancellationToken cancellationToken = default);
}
