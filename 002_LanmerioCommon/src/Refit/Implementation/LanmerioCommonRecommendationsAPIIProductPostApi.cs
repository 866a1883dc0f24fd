/*
 * Implements the product-post interface with one call. The request, apiKey, soldadexId and
 * CancellationToken are boxed in parameter order. The Refit request builder returns a delegate for
 * ProductPost, which sends the request on the stored HttpClient. Because the declared result is
 * HttpResponseMessage, the caller gets the raw response and not a deserialized DTO.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Recommendations.API.IProductPostApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonRecommendationsAPIIProductPostApi
        : global::Lanmerio.Common.Recommendations.API.IProductPostApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Refit request builder that supplies the ProductPost delegate; it is set once in the
        /// constructor.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonRecommendationsAPIIProductPostApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> ProductPost(global::Lanmerio.Common.Recommendations.API.Requests.ProductPostRequest request, string apiKey, string soldadexId, global::System.Threading.CancellationToken token)
        {
            // apiKey and soldadexId are plain strings; the interface method's attributes decide
            // where they go in the request.
            var arguments = new object[] { request, apiKey, soldadexId, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("ProductPost", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.ProductPostRequest), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            // The result is the HttpResponseMessage itself, so the caller must check its status
            // and read the body.
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }
    }
}
}
