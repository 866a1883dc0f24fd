/*
 * Uploads a file the user picked through MAUI storage to the support chat file service, and
 * rejects files over 50 MB before any network call. An accepted file is wrapped as a Refit
 * multipart StreamPart and sent through the request executor with a custom timeout. The response
 * must pass its validity check before it is mapped into the upload result.
 */
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.SupportChat.DTO;
using Lanmerio.Common.SupportChat.Models;
using CSharpFunctionalExtensions;
using Refit;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.SupportChat;

internal sealed class BeesenderFileUploader : IBeesenderFileUploader
{
    private const long FILE_LIMIT = 50 * 1024 * 1024; // 50 MB
    
    private readonly IBeesenderFileServiseAPI _api;
    private readonly IRequestExecutor _requestExecutor;

    public BeesenderFileUploader(IBeesenderFileServiseAPI api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    public async Task<Result<UploadFileResult, ServiceError>> UploadFileAsync(Microsoft.Maui.Storage.FileResult fileResult, CancellationToken cancellationToken)
    {
        using var stream = await fileResult.OpenReadAsync();
        // An oversized file returns a failure built like a 400 response carrying an error DTO, so
        // it has the same error type as a rejection from the server; the using disposes the stream
        // on this return too.
        if (stream.Length > FILE_LIMIT)
        {
            return Result.SuccessIf<UploadFileResult, ServiceError>(false, null, new UnsuccessfulStatusCodeError<Lanmerio.Common.SupportChat.DTO.UploadFileResponseDTO>(HttpStatusCode.BadRequest, "emulated response: file too large", new Lanmerio.Common.SupportChat.DTO.UploadFileResponseDTO
            {
                Error = "Превышен допустимый объём"
            }));
        }

        // The first argument gets the name without its extension, while the StreamPart carries the
        // full name; a path ending in report.pdf gives report and report.pdf.
        var name = Path.GetFileNameWithoutExtension(fileResult.FullPath);
        var filename = Path.GetFileName(fileResult.FullPath);
        var file = new StreamPart(stream, filename);
        // 240 is passed as the executor's custom timeout. A response that fails IsValid becomes
        // ApiContractError instead of being mapped.
        return await _requestExecutor.ExecuteWithCustomTimeout(ct => _api.SendFileAsync(name, file.FileName, file, ct), 240, cancellationToken)
            .Ensure(x => x.IsValid(), new ApiContractError())
            .Map(x => x.Map());
    }
}
