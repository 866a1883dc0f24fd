/*
 * Uploads a file chosen through the MAUI picker, returning either an UploadFileResult or a
 * ServiceError.
 */
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.SupportChat.Models;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Storage;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.SupportChat;

public interface IBeesenderFileUploader
{
    Task<Result<UploadFileResult, ServiceError>> UploadFileAsync(FileResult fileResult, CancellationToken cancellationToken = default);
}
