/*
 * Refit client that uploads one file as a multipart form to the client's base address, with Name,
 * FileName and File fields.
 */
using Lanmerio.Common.SupportChat.DTO;
using Refit;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.SupportChat;

public interface IBeesenderFileServiseAPI
{
    [Post("")]
    [Multipart("----MyGreatBoundary")]
    Task<UploadFileResponseDTO> SendFileAsync([AliasAs("Name")] string name, 
        [AliasAs("FileName")] string fileName,
        [AliasAs("File")] StreamPart file, CancellationToken cancellationToken);
}
