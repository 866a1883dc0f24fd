using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Feedback.DTO;
using Refit;

namespace Lanmerio.Common.Feedback;

/// <summary>
/// Refit contract of the admin-tool feedback endpoints. The token is the admin-tool key; the auth
/// scheme is put in front of it by the client's handler.
/// </summary>
public interface IFeedbackApi
{
    [Post("/feedback")]
    Task<FeedbackResponseDto> Feedback(
        [Body] FeedbackMessage feedback,
        [Header("Authorization")] string token,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Uploads one file as multipart form data; the returned id is what a message attaches.
    /// </summary>
    [Multipart]
    [Post("/feedback/attachment")]
    Task<FeedbackAttachmentResponseDto> FeedbackAttachment(
        [AliasAs("file")] StreamPart stream,
        [Header("Authorization")] string token,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The categories and cities a feedback message may name.
    /// </summary>
    [Get("/feedback/config")]
    Task<FeedbackConfigResponseDto> Config(
        [Header("Authorization")] string token,
        CancellationToken cancellationToken = default);
}
