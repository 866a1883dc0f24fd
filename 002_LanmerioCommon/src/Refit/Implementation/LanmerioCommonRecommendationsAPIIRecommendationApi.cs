/*
 * Turns calls on the recommendation API interface into HTTP requests through Refit's request
 * builder. Every method follows one pattern. It packs its parameters into an object array in
 * declaration order. It then asks the instance's IRequestBuilder for the request function
 * registered under the method's name and exact parameter types, runs that function with the
 * instance's HttpClient, and casts the returned object to the task the interface promises. Six
 * operations exist both as public members and as explicit interface implementations, and they
 * build the same request either way. The three personal-feed operations exist only explicitly, so
 * they are reachable only through an IRecommendationApi reference.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using System.Threading;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanmerio.Common.Recommendations.API;
namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Recommendations.API.IRecommendationApi
    partial class LanmerioCommonRecommendationsAPIIRecommendationApi
        : global::Lanmerio.Common.Recommendations.API.IRecommendationApi
    {
        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> Related(string sessionId, string stockId, string[] productIds, global::System.Threading.CancellationToken token)
        {
            // The array order must match the parameter order described by the type list on the
            // next line, because the request function binds values by position. Swapping sessionId
            // and stockId here would send each value in the other's place with no compile error,
            // since both are strings.
            var arguments = new object[] { sessionId, stockId, productIds, token };
            // The builder resolves the method by its name plus this type list, so the list has to
            // mirror the interface signature exactly, including string[] and CancellationToken. A
            // mismatch shows up only when the method is called, never at compile time.
            var func = requestBuilder.BuildRestResultFuncForMethod("Related", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            // The function returns object, so this cast is what gives the caller a typed task. If
            // the builder produced any other task type, the cast would throw InvalidCastException
            // here. With HttpResponseMessage as the result, the caller receives the response
            // message itself and reads status and body on its own.
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> Alternatives(string sessionId, string stockId, string[] productIds, global::System.Threading.CancellationToken token)
        {
            // The arguments have the same shape as in Related: two strings, the product id array,
            // then the token, which Refit uses to cancel the request rather than sending it as
            // data.
            var arguments = new object[] { sessionId, stockId, productIds, token };
            // Alternatives and Related share one parameter type list, so only this name string
            // tells the builder which request to build. A slip in the name would silently send the
            // other operation's request.
            var func = requestBuilder.BuildRestResultFuncForMethod("Alternatives", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> Popular(string sessionId, string stockId, global::System.Threading.CancellationToken token)
        {
            // Popular takes no id array, so this array has three items and the type list below has
            // three entries; the two must grow or shrink together.
            var arguments = new object[] { sessionId, stockId, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("Popular", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> PopularInCategory(string sessionId, string stockId, string[] categoryIds, global::System.Threading.CancellationToken token)
        {
            // categoryIds sits third, in the slot that productIds holds in Related, so the same
            // positional binding applies.
            var arguments = new object[] { sessionId, stockId, categoryIds, token };
            // PopularInCategory and PopularInCategoryByPath have the same signature, so these two
            // name strings are the only thing keeping their requests apart.
            var func = requestBuilder.BuildRestResultFuncForMethod("PopularInCategory", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> PopularInCategoryByPath(string sessionId, string stockId, string[] categoryPaths, global::System.Threading.CancellationToken token)
        {
            // categoryPaths takes the position that categoryIds holds in PopularInCategory; only
            // the method name differs in the lookup.
            var arguments = new object[] { sessionId, stockId, categoryPaths, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("PopularInCategoryByPath", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Net.Http.HttpResponseMessage> Search(string sessionId, string stockId, string searchPhrase, global::System.Threading.CancellationToken token)
        {
            // searchPhrase is a plain string, so the type list below has typeof(string) in all
            // three leading slots. It differs from Related's list only in the third entry.
            var arguments = new object[] { sessionId, stockId, searchPhrase, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("Search", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.PersonalRecommendations(string sessionId, string stockId, global::System.Threading.CancellationToken token)
        {
            // This explicit implementation has no public counterpart in the class, so code holding
            // the concrete type must cast to IRecommendationApi before it can call
            // PersonalRecommendations.
            var arguments = new object[] { sessionId, stockId, token };
            // PersonalRecommendations, PersonalViewed and PersonalOrdered share Popular's (string,
            // string, CancellationToken) list, so here too the name alone selects the request.
            var func = requestBuilder.BuildRestResultFuncForMethod("PersonalRecommendations", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.PersonalViewed(string sessionId, string stockId, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { sessionId, stockId, token };
            // Only the name string separates this lookup from the ones in PersonalRecommendations
            // and PersonalOrdered.
            var func = requestBuilder.BuildRestResultFuncForMethod("PersonalViewed", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.PersonalOrdered(string sessionId, string stockId, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { sessionId, stockId, token };
            // The same three-entry list again; renaming this string would route the call to a
            // different request definition.
            var func = requestBuilder.BuildRestResultFuncForMethod("PersonalOrdered", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.Related(string sessionId, string stockId, string[] productIds, global::System.Threading.CancellationToken token)
        {
            // Calls made through the interface land in this body, while calls on the concrete
            // class land in the public Related. The two bodies are identical, so a change to one
            // must be mirrored in the other or the two call paths will send different requests.
            var arguments = new object[] { sessionId, stockId, productIds, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("Related", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.Alternatives(string sessionId, string stockId, string[] productIds, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { sessionId, stockId, productIds, token };
            // This must stay identical to the public Alternatives lookup so that both call paths
            // resolve the same request function.
            var func = requestBuilder.BuildRestResultFuncForMethod("Alternatives", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.Popular(string sessionId, string stockId, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { sessionId, stockId, token };
            // Interface callers of Popular reach this three-argument lookup; it matches the public
            // member entry for entry.
            var func = requestBuilder.BuildRestResultFuncForMethod("Popular", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.PopularInCategory(string sessionId, string stockId, string[] categoryIds, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { sessionId, stockId, categoryIds, token };
            // This repeats the public PopularInCategory list, with categoryIds typed as string[].
            var func = requestBuilder.BuildRestResultFuncForMethod("PopularInCategory", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.PopularInCategoryByPath(string sessionId, string stockId, string[] categoryPaths, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { sessionId, stockId, categoryPaths, token };
            // This repeats the public PopularInCategoryByPath list; its type list equals the one
            // for PopularInCategory, so the name string is what matters.
            var func = requestBuilder.BuildRestResultFuncForMethod("PopularInCategoryByPath", new global::System.Type[] { typeof(string), typeof(string), typeof(string[]), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Recommendations.API.IRecommendationApi.Search(string sessionId, string stockId, string searchPhrase, global::System.Threading.CancellationToken token)
        {
            var arguments = new object[] { sessionId, stockId, searchPhrase, token };
            // This is the interface path for Search and shares the public member's three-string
            // list plus the token.
            var func = requestBuilder.BuildRestResultFuncForMethod("Search", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::System.Net.Http.HttpResponseMessage>)func(Client, arguments);
        }
    }
}
}
#pragma warning restore
