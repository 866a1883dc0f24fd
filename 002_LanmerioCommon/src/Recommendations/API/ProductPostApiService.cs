/*
 * Posts product data through IRequestExecutor and reduces the HTTP outcome to a Result of Unit or
 * DomainError. The executor runs the API call with the caller's token, passing API_KEY and gimaId
 * along with the request. A response with a non-success status becomes an UnknownServiceError
 * whose Message is the response body, or the status code name when reading the body gives null.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.Requests;
using CSharpFunctionalExtensions;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Recommendations.API;

/// <inheritdoc />
public class ProductPostApiService : IProductPostApiService
{
    private const string API_KEY = "YOUR_API_KEY";

    private readonly IProductPostApi _api;
    private readonly IRequestExecutor _requestExecutor;

    public ProductPostApiService(IProductPostApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }

    /// <inheritdoc/>
    public async Task<Result<Unit, DomainError>> ProductPost(ProductPostRequest request, string gimaId, CancellationToken token)
    {
        // The Ensure check runs only on a successful executor result; a failed result passes
        // through it unchanged. Map then replaces the response with Unit.Default and converts any
        // ServiceError with ToBaseDomainError.
        var result =
            (await (await _requestExecutor.Execute(ct => _api.ProductPost(request, API_KEY, gimaId, ct), token).ConfigureAwait(false))
                .EnsureAsync(
                    responseMessage => responseMessage.IsSuccessStatusCode,
                    async responseMessage =>
                    {
                        var resultText = await responseMessage.GetContentAsyncSafe().ConfigureAwait(false);
                        ServiceError error = new UnknownServiceError
                        {
                            Message = resultText ?? responseMessage.StatusCode.ToString()
                        };
                        return error;
                    })
                    .ConfigureAwait(false))
                    .Map(_ => Unit.Default, error => error.ToBaseDomainError()
                    );
        return result;
    }
}
