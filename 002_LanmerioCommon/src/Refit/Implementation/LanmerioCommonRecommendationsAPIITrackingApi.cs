/*
 * Sends tracking events to a recommendation service by turning calls on the tracking interface
 * into HTTP requests through Refit. The constructor stores an HttpClient and an IRequestBuilder.
 * Each method then packs its request object and token into an array, fetches the builder's
 * function for that method name and parameter types, runs it on the client, and casts the result
 * to a response task. Every operation appears twice, once public and once as an explicit
 * ITrackingApi implementation. Calls through the interface reach the explicit bodies, calls on the
 * concrete class reach the public ones, and both build the same request. The class holds no state
 * beyond its two references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using System.Threading;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanmerio.Common.Recommendations.API.Requests;
namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Recommendations.API.ITrackingApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonRecommendationsAPIITrackingApi
        : global::Lanmerio.Common.Recommendations.API.ITrackingApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Every method uses this to look up its request function. Because the field is readonly,
        /// it is set once in the constructor and never replaced.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonRecommendationsAPIITrackingApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            // The client is stored as given, with no null check. A null client is simply handed to
            // each request function along with the arguments.
            Client = client;
            // The this qualifier is needed because the parameter shares the field's name; without
            // it the assignment would hit the parameter and leave the field null. A null builder
            // passed in makes the first method call fail with NullReferenceException.
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> ViewProduct(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            // In this class the argument list is always a single request object plus the token, so
            // each array holds exactly two entries.
            var arguments = new object[] { request, token };
            // ViewProduct and AddToCart both take a ProductTrackingRequest, so their type lists
            // are identical and this name string is the only thing that routes the request.
            var func = requestBuilder.BuildRestResultFuncForMethod("ViewProduct", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            // The cast turns the builder's object result into the response task. The caller then
            // reads the HttpResponseMessage status and content itself.
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> AddToCart(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { request, token };
            // The type list matches ViewProduct's, so mistyping "AddToCart" would record a product
            // view instead of a cart addition.
            var func = requestBuilder.BuildRestResultFuncForMethod("AddToCart", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> Order(global::Lanmerio.Common.Recommendations.API.Requests.OrderTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            // Order is the only operation here that takes an OrderTrackingRequest.
            var arguments = new object[] { request, token };
            // The lookup key is the name "Order" plus OrderTrackingRequest and CancellationToken,
            // in that order.
            var func = requestBuilder.BuildRestResultFuncForMethod("Order", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.OrderTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> ViewCategory(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            // ViewCategory and ViewCategoryByPath take different request types, so their type
            // lists differ as well as their names.
            var arguments = new object[] { request, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("ViewCategory", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> ViewCategoryByPath(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewByPathTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { request, token };
            // The CategoryViewByPathTrackingRequest entry here is what distinguishes this lookup
            // from ViewCategory's, even apart from the name.
            var func = requestBuilder.BuildRestResultFuncForMethod("ViewCategoryByPath", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewByPathTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> Search(global::Lanmerio.Common.Recommendations.API.Requests.SearchTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            // This Search is a tracking operation on this class's own builder. It takes a
            // SearchTrackingRequest, not the session and phrase strings used by the recommendation
            // interface's Search.
            var arguments = new object[] { request, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("Search", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.SearchTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> BatchUpload(global::System.Collections.Generic.IList<global::Lanmerio.Common.Recommendations.API.Requests.BatchItemRequest> body, global::System.Threading.CancellationToken token)
        {
            // body is the caller's list itself, placed in the array as a reference.
            var arguments = new object[] { body, token };
            // The key uses the declared IList<BatchItemRequest>, not the runtime type of body. A
            // List<BatchItemRequest> or an array passed as body therefore still resolves the same
            // function.
            var func = requestBuilder.BuildRestResultFuncForMethod("BatchUpload", new global::System.Type[] { typeof(global::System.Collections.Generic.IList<global::Lanmerio.Common.Recommendations.API.Requests.BatchItemRequest>), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> RecommendationTap(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest body, global::System.Threading.CancellationToken token)
        {
            // RecommendationTap and RecommendationAddedToBasket both take a
            // RecomItemInteractionRequest, so they pack identical argument shapes.
            var arguments = new object[] { body, token };
            // Because the type list matches RecommendationAddedToBasket's, only this name keeps a
            // tap from being recorded as a basket addition.
            var func = requestBuilder.BuildRestResultFuncForMethod("RecommendationTap", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> RecommendationAddedToBasket(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest body, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { body, token };
            // Here the name "RecommendationAddedToBasket" alone separates this lookup from the one
            // in RecommendationTap.
            var func = requestBuilder.BuildRestResultFuncForMethod("RecommendationAddedToBasket", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> RecommendationBlockViewed(global::Lanmerio.Common.Recommendations.API.Requests.RecomBlockViewedRequest body, global::System.Threading.CancellationToken token)
        {
            // RecommendationBlockViewed is the only operation taking a RecomBlockViewedRequest,
            // which reports a whole block rather than a single item.
            var arguments = new object[] { body, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("RecommendationBlockViewed", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.RecomBlockViewedRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.ViewProduct(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            // Interface callers of ViewProduct reach this body rather than the public one. The two
            // must stay identical or the two call paths will diverge.
            var arguments = new object[] { request, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("ViewProduct", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.AddToCart(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { request, token };
            // This mirrors the public AddToCart lookup; as there, the name is what separates it
            // from ViewProduct.
            var func = requestBuilder.BuildRestResultFuncForMethod("AddToCart", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.ProductTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.Order(global::Lanmerio.Common.Recommendations.API.Requests.OrderTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { request, token };
            // This repeats the public Order lookup exactly.
            var func = requestBuilder.BuildRestResultFuncForMethod("Order", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.OrderTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.ViewCategory(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { request, token };
            // This is the interface path for ViewCategory, with the same
            // CategoryViewTrackingRequest key as the public member.
            var func = requestBuilder.BuildRestResultFuncForMethod("ViewCategory", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.ViewCategoryByPath(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewByPathTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { request, token };
            // This is the interface path for ViewCategoryByPath; the key must stay in step with
            // the public member's.
            var func = requestBuilder.BuildRestResultFuncForMethod("ViewCategoryByPath", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.CategoryViewByPathTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.Search(global::Lanmerio.Common.Recommendations.API.Requests.SearchTrackingRequest request, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { request, token };
            // This is the interface path for the tracking Search, keyed on SearchTrackingRequest.
            var func = requestBuilder.BuildRestResultFuncForMethod("Search", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.SearchTrackingRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.BatchUpload(global::System.Collections.Generic.IList<global::Lanmerio.Common.Recommendations.API.Requests.BatchItemRequest> body, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { body, token };
            // As in the public BatchUpload, the declared IList type forms the key whatever
            // concrete list the caller supplies.
            var func = requestBuilder.BuildRestResultFuncForMethod("BatchUpload", new global::System.Type[] { typeof(global::System.Collections.Generic.IList<global::Lanmerio.Common.Recommendations.API.Requests.BatchItemRequest>), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.RecommendationTap(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest body, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { body, token };
            // This mirrors the public RecommendationTap; it shares its type list with
            // RecommendationAddedToBasket.
            var func = requestBuilder.BuildRestResultFuncForMethod("RecommendationTap", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.RecommendationAddedToBasket(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest body, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { body, token };
            // This mirrors the public RecommendationAddedToBasket lookup.
            var func = requestBuilder.BuildRestResultFuncForMethod("RecommendationAddedToBasket", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.RecomItemInteractionRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.ITrackingApi.RecommendationBlockViewed(global::Lanmerio.Common.Recommendations.API.Requests.RecomBlockViewedRequest body, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { body, token };
            // This mirrors the public RecommendationBlockViewed lookup, the last of the explicit
            // implementations.
            var func = requestBuilder.BuildRestResultFuncForMethod("RecommendationBlockViewed", new global::System.Type[] { typeof(global::Lanmerio.Common.Recommendations.API.Requests.RecomBlockViewedRequest), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }
    }
}
}
#pragma warning restore
