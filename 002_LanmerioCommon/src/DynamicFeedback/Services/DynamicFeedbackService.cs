/*
 * Exposes the feedback API to the domain layer as Result values. Each method runs one API call
 * through IRequestExecutor, passing a lambda that receives t, and then maps the outcome. A success
 * value passes through unchanged, and a failure is converted with ToBaseDomainError. The methods
 * share no state beyond the injected API and executor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.DynamicFeedback.Dto;
using Lanmerio.Common.DynamicFeedback.Responses;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.DynamicFeedback.Services
{
    public class DynamicFeedbackService
    {
        public DynamicFeedbackService(IDynamicFeedbackApi api, IRequestExecutor requestExecutor)
        {
            _api = api;
            _requestExecutor = requestExecutor;
        }
        
        public async Task<Result<FeedbackCategoriesResponse, DomainError>> GetCategories()
        {
            var response = await _requestExecutor
                .Execute(t => _api.GetCategories(t))
                .ConfigureAwait(false);
            // Only the error side is changed; the response object is returned as it is.
            return response.Map(
                x => x,
                error => error.ToBaseDomainError());
        }
        
        public async Task<Result<FeedbackChannelsResponse, DomainError>> GetChannels()
        {
            var response = await _requestExecutor
                .Execute(t => _api.GetChannels(t))
                .ConfigureAwait(false);
            return response.Map(
                x => x,
                x => x.ToBaseDomainError());
        }
        
        public async Task<Result<FeedbackCitiesResponse, DomainError>> GetCities()
        {
            var response = await _requestExecutor
                .Execute(t => _api.GetCities(t))
                .ConfigureAwait(false);
            return response.Map(
                x => x,
                x => x.ToBaseDomainError());
        }
        
        public async Task<Result<FeedbackFieldsResponse, DomainError>> GetFields(string serviceCrmId)
        {
            var response = await _requestExecutor
                .Execute(t => _api.GetFields(serviceCrmId, t))
                .ConfigureAwait(false);

            return response.Map(
                x => x,
                x => x.ToBaseDomainError());
        }

        public async Task<Result<IsFeedbackActiveDto, DomainError>> IsFeedbackActive()
        {
            var response = await _requestExecutor
                .Execute(t => _api.IsFeedbackActive(t))
                .ConfigureAwait(false);

            // A successful reply with IsActive false becomes an UnknownServiceError failure, so
            // callers see an inactive feedback service the same way as a failed request. Any
            // success that reaches the caller therefore has IsActive true.
            var dto = response
                .Ensure(
                    x => x.IsActive,
                    new UnknownServiceError());

            return dto.Map(
                x => x,
                x => x.ToBaseDomainError());
        }

        public async Task<Result<FeedbackRespondResponse, DomainError>> Respond(object body)
        {
            // Sending a form uses the executor's extended-timeout variant, while every other
            // method here uses Execute.
            var response = await _requestExecutor
                .ExecuteWithExtendedTimeout(t => _api.Respond(body, t))
                .ConfigureAwait(false);
            return response.Map(
                x => x,
                x => x.ToBaseDomainError());
        }

        /// <summary>
        ///     Upload Files
        /// </summary>
        public async Task<Result<List<FeedbackUploadFilesResponse>, DomainError>> UploadFiles(
            List<Plugin.Media.Abstractions.MediaFile> files)
        {
            // ToList opens every file at once, before the request starts. FileMode.Open requires
            // the file to exist, so a missing path throws here instead of returning a failed
            // Result.
            var streams = files.Select(file =>
                    new FileStream(file.Path, FileMode.Open))
                .ToList();
            // Each part is named after the stream's Name, which for a FileStream is the path it
            // was opened with, and is sent as a generic binary type. This Select is not
            // materialized, so the parts are created when the API call enumerates them.
            var streamParts = streams.Select(stream =>
                    new Refit.StreamPart(stream, stream.Name,
                        "application/x-binary"));

            var response = await _requestExecutor
                .Execute(t => _api.UploadFiles(streamParts, t))
                .ConfigureAwait(false);
            return response.Map(
                x => x,
                x => x.ToBaseDomainError());
        }

        #region Private Fields and Properties

        private readonly IDynamicFeedbackApi _api;

        private readonly IRequestExecutor _requestExecutor;

        #endregion
    }
}
