using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.DynamicFeedback.Dto;
using Lanmerio.Common.DynamicFeedback.Responses;
using Refit;

namespace Lanmerio.Common.DynamicFeedback;

/// <summary>
/// Feedback form service: categories and topics, the fields of a topic, the lookup lists, the
/// file upload and the form submission. The auth scheme is added by the client's handler.
/// </summary>
public interface IDynamicFeedbackApi
{
    [Get("/feedback/categories")]
    Task<FeedbackCategoriesResponse> GetCategories(CancellationToken cancellationToken);

    [Get("/feedback/fields")]
    Task<FeedbackFieldsResponse> GetFields([AliasAs("service_crm_id")] string serviceCrmId, CancellationToken cancellationToken);

    [Get("/feedback/is-active")]
    Task<IsFeedbackActiveDto> IsFeedbackActive(CancellationToken cancellationToken);

    [Post("/feedback/respond")]
    Task<FeedbackRespondResponse> Respond([Body] object body, CancellationToken cancellationToken);

    [Multipart]
    [Post("/feedback/files")]
    Task<List<FeedbackUploadFilesResponse>> UploadFiles([AliasAs("files")] IEnumerable<StreamPart> streams, CancellationToken cancellationToken);

    [Get("/feedback/cities")]
    Task<FeedbackCitiesResponse> GetCities(CancellationToken cancellationToken);

    [Get("/feedback/channels")]
    Task<FeedbackChannelsResponse> GetChannels(CancellationToken cancellationToken);
}
