/*
 * Refit contracts for the e-commerce review flow: checking whether a product can be reviewed,
 * uploading images and creating the review. Each call sends the caller's token in X-Token-CMD in
 * addition to the interface-level Authorization header. The EnumMember values give the wire
 * strings for the status and channel enums.
 */
using Refit;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanmerio.Common.Reviews;

public enum CheckAddingStatus
{
    [EnumMember(Value = "no_product")]
    NoProduct,

    [EnumMember(Value = "can_review")]
    CanReview,

    [EnumMember(Value = "already_reviewed")]
    AlreadyReviewed
}

public enum Channel
{
    [EnumMember(Value = "online")]
    Online,

    [EnumMember(Value = "offline")]
    Offline
}

[Headers("Authorization: Basic <BASIC_AUTH_CREDENTIALS>")]
public interface IReviewsEcomApi
{
    [Get("/reviews/check-adding")]
    Task<CheckAddingResponseDto> CheckAdding(
        [Header("X-Token-CMD")] string accessToken,
        [Query, AliasAs("soldadex_id")] int soldadexId,
        [Query, AliasAs("channel")] string channel,
        CancellationToken token = default);

    [Multipart("----MyGreatBoundary")]
    [Post("/reviews/upload-images")]
    Task<UploadImagesResponseDto> UploadImages(
        [Header("X-Token-CMD")] string accessToken,
        [AliasAs("files[]")] IEnumerable<StreamPart> streams,
        CancellationToken token = default);

    [Post("/reviews/create")]
    Task<AddReviewResponseDto> Create(
        [Header("X-Token-CMD")] string accessToken,
        [Body] ReviewCreateRequestDto body,
        CancellationToken token = default);
}
