/*
 * Turns service errors from feedback calls into domain errors, and surfaces the server's
 * validation text when the response body carries one.
 */
using System.Linq;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Feedback.DTO;

namespace Lanmerio.Common.Feedback;

/// <summary>
/// A match needs an unsuccessful-status error whose parsed body has a non-empty Errors array. Only
/// the first message is kept, and every other error falls back to ToBaseDomainError.
/// </summary>
public static class FeedbackErrorExtensions
{
    /// <summary>
    ///     In addition to the wrapping, we want to include the description of the error to present it later to the customer
    /// </summary>
    public static DomainError ToFeedbackError(this ServiceError serviceError) =>
        serviceError switch
        {
            IUnsuccessfulStatusCodeError<FeedbackResponseDto> { Content: { Errors: not null } dto } when dto.Errors.Any() =>
                new FeedbackError
                {
                    Message = dto.Errors.First().Message
                },
            _ => serviceError.ToBaseDomainError()
        };
    
    /// <summary>
    /// Same rule as ToFeedbackError, for the attachment response type.
    /// </summary>
    public static DomainError ToFeedbackAttachmentError(this ServiceError serviceError) =>
        serviceError switch
        {
            IUnsuccessfulStatusCodeError<FeedbackAttachmentResponseDto> { Content: { Errors: not null } dto } when dto.Errors.Any() =>
                new FeedbackError
                {
                    Message = dto.Errors.First().Message
                },
            _ => serviceError.ToBaseDomainError()
        };
}
