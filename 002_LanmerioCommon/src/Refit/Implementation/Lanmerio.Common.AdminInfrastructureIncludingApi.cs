/*
 * Implements Refit client interfaces for products, search, feedback, info pages and the loyalty
 * program. Each method packs its parameters into an object array and asks an IRequestBuilder for a
 * request function, matched by method name and exact parameter type list. It calls that function
 * with the instance's HttpClient and the array, then casts the result to the method's Task type.
 * The HTTP verb, route, query, headers and body all come from the matched interface method's Refit
 * declaration, not from these bodies. The shown constructors set Client and requestBuilder once,
 * and every call on an instance shares them, so calls need no particular order.
 */
using Lanmerio.Common;
using Microsoft.Maui.ApplicationModel.Communication;
using Refit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
#nullable enable
#pragma warning disable
namespace Refit.Implementation {
    internal static partial class GeneratedLanmerio_Common {
        partial class LanmerioCommonEcomProductsIProductsApi
            : global::Lanmerio.Common.Ecom.Products.IProductsApi
        {
            /// <summary>
            /// Builds a promo-only product query by handing all nine parameters, including the
            /// cancellation token, to the request function Refit builds for the interface method of
            /// this name and signature. The returned task is the HTTP call itself, so awaiting it
            /// yields the deserialized ProductResultDto.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetProductsPromoOnlyAsync(global::System.Int32 storeId, global::System.Nullable<global::System.Int32> offset, global::System.String orderField, global::System.String orderDirection, global::System.Collections.Generic.List<global::System.String> filters, global::System.Nullable<global::System.Boolean> isAdult, global::System.Int32 promoOnly, global::System.Int32 perPage, global::System.Threading.CancellationToken cancellationToken)
            {
                // Element order must match both the interface parameter order and the Type array
                // below, because Refit binds values by position. For example, with offset = null
                // the boxed Nullable<int> becomes a null reference at index 1, while isAdult =
                // false becomes a boxed bool at index 5.
                var arguments = new object[] { storeId, offset, orderField, orderDirection, filters, isAdult, promoOnly, perPage, cancellationToken };
                // The name and Type array together select one interface method, so overloads stay
                // distinct. The returned delegate is invoked at once with Client and the
                // arguments. Its object result is cast to the declared task type, so a change to
                // the interface return type without matching this cast gives an
                // InvalidCastException at call time.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto>)requestBuilder.BuildRestResultFuncForMethod("GetProductsPromoOnlyAsync", new global::System.Type[] { typeof(global::System.Int32), typeof(global::System.Nullable<global::System.Int32>), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Collections.Generic.List<global::System.String>), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::System.Int32), typeof(global::System.Int32), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Unlike the promo variant, this signature has a page parameter and a non-nullable
            /// Int32 offset, making ten parameters in all. Its Type array therefore differs from
            /// the promo one and must track this interface signature exactly.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetProductsCashbackOnlyAsync(global::System.Int32 storeId, global::System.Int32 page, global::System.Int32 offset, global::System.String orderField, global::System.String orderDirection, global::System.Collections.Generic.List<global::System.String> filters, global::System.Nullable<global::System.Boolean> isAdult, global::System.Int32 cashbackOnly, global::System.Int32 perPage, global::System.Threading.CancellationToken cancellationToken)
            {
                // Ten values in interface order: storeId, page, offset, orderField,
                // orderDirection, filters, isAdult, cashbackOnly, perPage, then the cancellation
                // token last. The filters list goes in as a single element; it is not spread into
                // separate slots.
                var arguments = new object[] { storeId, page, offset, orderField, orderDirection, filters, isAdult, cashbackOnly, perPage, cancellationToken };
                // The third Type entry is typeof(Int32), not Nullable<Int32>, which matches this
                // method's offset. Copying the promo method's Type array here would make the
                // method lookup fail.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto>)requestBuilder.BuildRestResultFuncForMethod("GetProductsCashbackOnlyAsync", new global::System.Type[] { typeof(global::System.Int32), typeof(global::System.Int32), typeof(global::System.Int32), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Collections.Generic.List<global::System.String>), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::System.Int32), typeof(global::System.Int32), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Sends a ReviewsRequestBodyDto and returns a ReviewsResponseDto. How the DTO is
            /// placed in the request (body, query or form) is set by the interface method's Refit
            /// declaration.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Reviews.DTO.ReviewsResponseDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetProductReviewsAsync(global::Lanmerio.Common.Ecom.Reviews.DTO.ReviewsRequestBodyDto data, global::System.Threading.CancellationToken cancellationToken)
            {
                // Two slots: the request DTO and the cancellation token. Refit watches the token
                // while it sends the request and reads the response.
                var arguments = new object[] { data, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Reviews.DTO.ReviewsResponseDto>)requestBuilder.BuildRestResultFuncForMethod("GetProductReviewsAsync", new global::System.Type[] { typeof(global::Lanmerio.Common.Ecom.Reviews.DTO.ReviewsRequestBodyDto), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Combines a category code, a store id and a FilterRequestDto into one filters
            /// request. The result is a ProductFilterResponseDto.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductFilterResponseDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetFiltersAsync(global::System.String categoryCode, global::System.Int32 storeId, global::Lanmerio.Common.Ecom.DTO.FilterRequestDto request, global::System.Threading.CancellationToken cancellationToken)
            {
                // The order categoryCode, storeId, request, token must stay aligned with the Type
                // array on the next line.
                var arguments = new object[] { categoryCode, storeId, request, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductFilterResponseDto>)requestBuilder.BuildRestResultFuncForMethod("GetFiltersAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::Lanmerio.Common.Ecom.DTO.FilterRequestDto), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }
        }
}
}

namespace Refit.Implementation {
    internal static partial class GeneratedLanmerio_Common {
        /// <summary>
        /// These attributes make the debugger step over this class, leave it out of code coverage
        /// and hide it from editor completion. None of them changes how requests are sent.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        class LanmerioCommonEcomSearchInfrastructureISearchAPI
            : global::Lanmerio.Common.Ecom.Search.Infrastructure.ISearchAPI
        {
            /// <summary>
            /// The HttpClient every method of this class passes to the request delegate. Its base
            /// address and default headers therefore apply to all search calls.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Readonly, so the builder chosen at construction serves every call for the life of
            /// the instance.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores both dependencies without checking them. A null requestBuilder therefore
            /// surfaces as a NullReferenceException on the first method call, not here.
            /// </summary>
            public LanmerioCommonEcomSearchInfrastructureISearchAPI(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Public counterpart of the explicit ISearchAPI member, with an identical body.
            /// Callers holding the concrete class and callers holding the interface therefore get
            /// the same request; any change must be made in both places.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO> SearchProductsByQueryAsync(global::System.String query, global::System.Int32 storeId, global::System.Nullable<global::System.Boolean> isAdult, global::System.String orderField, global::System.String orderDirection, global::System.Threading.CancellationToken cancellationToken)
            {
                // Six values in interface order. A null isAdult is boxed as a null reference
                // rather than a bool.
                var arguments = new object[] { query, storeId, isAdult, orderField, orderDirection, cancellationToken };
                // Lookup uses the name "SearchProductsByQueryAsync" plus this six-entry Type
                // array. The request shape therefore follows whatever Refit attributes that
                // interface method carries.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO>)requestBuilder.BuildRestResultFuncForMethod("SearchProductsByQueryAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Search that takes a SearchRequestDTO along with optional showHidden and channel
            /// values. It returns the same SearchResultDTO type as SearchProductsByQueryAsync.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO> ProductsBySearchQuery(global::System.String query, global::System.Int32 storeId, global::System.Nullable<global::System.Boolean> isAdult, global::Lanmerio.Common.Ecom.Search.DTO.SearchRequestDTO searchRequest, global::System.Int32? showHidden, global::System.String? channel, global::System.Threading.CancellationToken cancellationToken)
            {
                // showHidden and channel may be null; both are stored as null references in their
                // slots.
                var arguments = new object[] { query, storeId, isAdult, searchRequest, showHidden, channel, cancellationToken };
                // The parameter is declared String?, but the Type array uses typeof(String). A
                // nullable reference annotation is not a distinct runtime type, so String? and
                // String match the same interface parameter. By contrast, Int32? is listed as
                // Nullable<Int32> because it is a distinct type.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO>)requestBuilder.BuildRestResultFuncForMethod("ProductsBySearchQuery", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::Lanmerio.Common.Ecom.Search.DTO.SearchRequestDTO), typeof(global::System.Nullable<global::System.Int32>), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Fetches autohint suggestions for a query string. It returns
            /// SearchAutohintsResultDTO, not a product result.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchAutohintsResultDTO> AutohintsBySearchQuery(global::System.String query, global::System.Int32 storeId, global::System.Int32? showHidden, global::System.String? channel, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { query, storeId, showHidden, channel, cancellationToken };
                // Five entries that mirror query, storeId, showHidden, channel and the token.
                // Adding a parameter to the interface requires extending both this array and the
                // arguments array in the same position.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchAutohintsResultDTO>)requestBuilder.BuildRestResultFuncForMethod("AutohintsBySearchQuery", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Nullable<global::System.Int32>), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit ISearchAPI implementation, used whenever the object is called through the
            /// interface. Its body matches the public method above.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO> global::Lanmerio.Common.Ecom.Search.Infrastructure.ISearchAPI.SearchProductsByQueryAsync(global::System.String query, global::System.Int32 storeId, global::System.Nullable<global::System.Boolean> isAdult, global::System.String orderField, global::System.String orderDirection, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { query, storeId, isAdult, orderField, orderDirection, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO>)requestBuilder.BuildRestResultFuncForMethod("SearchProductsByQueryAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit interface form of ProductsBySearchQuery, with the same argument order and
            /// type list as the public version.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO> global::Lanmerio.Common.Ecom.Search.Infrastructure.ISearchAPI.ProductsBySearchQuery(global::System.String query, global::System.Int32 storeId, global::System.Nullable<global::System.Boolean> isAdult, global::Lanmerio.Common.Ecom.Search.DTO.SearchRequestDTO searchRequest, global::System.Int32? showHidden, global::System.String? channel, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { query, storeId, isAdult, searchRequest, showHidden, channel, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchResultDTO>)requestBuilder.BuildRestResultFuncForMethod("ProductsBySearchQuery", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::Lanmerio.Common.Ecom.Search.DTO.SearchRequestDTO), typeof(global::System.Nullable<global::System.Int32>), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit interface form of AutohintsBySearchQuery; it resolves to the same interface
            /// method by name and types.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchAutohintsResultDTO> global::Lanmerio.Common.Ecom.Search.Infrastructure.ISearchAPI.AutohintsBySearchQuery(global::System.String query, global::System.Int32 storeId, global::System.Int32? showHidden, global::System.String? channel, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { query, storeId, showHidden, channel, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.Search.DTO.SearchAutohintsResultDTO>)requestBuilder.BuildRestResultFuncForMethod("AutohintsBySearchQuery", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Nullable<global::System.Int32>), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }
        }
}
}

namespace Refit.Implementation {
    internal static partial class GeneratedLanmerio_Common {
        /// <summary>
        /// Same debugger, coverage and editor-visibility attributes as the search client. They have
        /// no effect on request behaviour.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        class LanmerioCommonFeedbackIFeedbackApi
            : global::Lanmerio.Common.Feedback.IFeedbackApi
        {
            /// <summary>
            /// HttpClient shared by the Feedback, FeedbackAttachment and Config calls of this
            /// instance.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Sets Client and requestBuilder once; nothing in this class changes them later.
            /// </summary>
            public LanmerioCommonFeedbackIFeedbackApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Sends a FeedbackMessage together with a token string and returns a
            /// FeedbackResponseDto. Where the token string goes in the request is defined by the
            /// interface declaration.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackResponseDto> Feedback(global::Lanmerio.Common.Feedback.FeedbackMessage feedback, global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { feedback, token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Feedback", new global::System.Type[] { typeof(global::Lanmerio.Common.Feedback.FeedbackMessage), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Uploads a Refit StreamPart, which wraps a stream with its file name and content
            /// type. The stream is read while the request is sent, so it has to stay open until the
            /// returned task completes.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackAttachmentResponseDto> FeedbackAttachment(global::Refit.StreamPart stream, global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                // The StreamPart occupies one slot by reference; its contents are not copied into
                // the array.
                var arguments = new object[] { stream, token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackAttachmentResponseDto>)requestBuilder.BuildRestResultFuncForMethod("FeedbackAttachment", new global::System.Type[] { typeof(global::Refit.StreamPart), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Only a token string and the cancellation token are passed. The response is a
            /// FeedbackConfigResponseDto.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackConfigResponseDto> Config(global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackConfigResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Config", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit IFeedbackApi form, with the same body as the public Feedback method.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackResponseDto> global::Lanmerio.Common.Feedback.IFeedbackApi.Feedback(global::Lanmerio.Common.Feedback.FeedbackMessage feedback, global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { feedback, token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Feedback", new global::System.Type[] { typeof(global::Lanmerio.Common.Feedback.FeedbackMessage), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit IFeedbackApi form of the attachment upload; the same stream-lifetime rule
            /// applies.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackAttachmentResponseDto> global::Lanmerio.Common.Feedback.IFeedbackApi.FeedbackAttachment(global::Refit.StreamPart stream, global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { stream, token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackAttachmentResponseDto>)requestBuilder.BuildRestResultFuncForMethod("FeedbackAttachment", new global::System.Type[] { typeof(global::Refit.StreamPart), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit IFeedbackApi form of Config.
            /// </summary>
            System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackConfigResponseDto> global::Lanmerio.Common.Feedback.IFeedbackApi.Config(global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Feedback.DTO.FeedbackConfigResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Config", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }
        }
}
}

namespace Refit.Implementation {
    internal static partial class GeneratedLanmerio_Common {
        /// <summary>
        /// Same debugger, coverage and editor-visibility attributes as the other client classes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        class LanmerioCommonInfoPagesIInfoPagesApi
            : global::Lanmerio.Common.InfoPages.IInfoPagesApi
        {
            /// <summary>
            /// HttpClient used by the InfoPages, FAQ and Tutorials requests.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores the client and the builder; it performs no other setup.
            /// </summary>
            public LanmerioCommonInfoPagesIInfoPagesApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Returns the info pages as a List of InfoResponseDto. The cast on the next line
            /// requires the interface to declare exactly Task&lt;List&lt;InfoResponseDto&gt;&gt;.
            /// </summary>
            public System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.InfoResponseDto>> InfoPages(global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.InfoResponseDto>>)requestBuilder.BuildRestResultFuncForMethod("InfoPages", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// The FAQType value is boxed into the arguments; Refit then formats it according to
            /// the interface parameter's attributes. Its Type entry is the enum type itself, not
            /// its underlying integer type.
            /// </summary>
            public System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.FAQResponseDto>> FAQ(global::System.String token, global::Lanmerio.Common.InfoPages.FAQType type, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, type, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.FAQResponseDto>>)requestBuilder.BuildRestResultFuncForMethod("FAQ", new global::System.Type[] { typeof(global::System.String), typeof(global::Lanmerio.Common.InfoPages.FAQType), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Retrieves tutorials as a List of TutorialDto, passing only the token string and the
            /// cancellation token.
            /// </summary>
            public System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.TutorialDto>> Tutorials(global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.TutorialDto>>)requestBuilder.BuildRestResultFuncForMethod("Tutorials", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit IInfoPagesApi form of InfoPages, with an identical body.
            /// </summary>
            System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.InfoResponseDto>> global::Lanmerio.Common.InfoPages.IInfoPagesApi.InfoPages(global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.InfoResponseDto>>)requestBuilder.BuildRestResultFuncForMethod("InfoPages", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit IInfoPagesApi form of FAQ.
            /// </summary>
            System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.FAQResponseDto>> global::Lanmerio.Common.InfoPages.IInfoPagesApi.FAQ(global::System.String token, global::Lanmerio.Common.InfoPages.FAQType type, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, type, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.FAQResponseDto>>)requestBuilder.BuildRestResultFuncForMethod("FAQ", new global::System.Type[] { typeof(global::System.String), typeof(global::Lanmerio.Common.InfoPages.FAQType), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit IInfoPagesApi form of Tutorials.
            /// </summary>
            System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.TutorialDto>> global::Lanmerio.Common.InfoPages.IInfoPagesApi.Tutorials(global::System.String token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.InfoPages.DTO.TutorialDto>>)requestBuilder.BuildRestResultFuncForMethod("Tutorials", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }
        }
}
}

namespace Refit.Implementation {
    internal static partial class GeneratedLanmerio_Common {
        /// <summary>
        /// Same debugger, coverage and editor-visibility attributes as the other client classes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        class LanmerioCommonLoyaltyProgramServicesInfrastructureILoyaltyProgramAdminApi
            : global::Lanmerio.Common.LoyaltyProgram.Services.Infrastructure.ILoyaltyProgramAdminApi
        {
            /// <summary>
            /// HttpClient for this single-method client.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores the client and the builder for GetGreetingsForTheUser.
            /// </summary>
            public LanmerioCommonLoyaltyProgramServicesInfrastructureILoyaltyProgramAdminApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Returns greeting DTOs as an IEnumerable for the given slugs. The third parameter
            /// here is the CancellationToken, named token, while authToken carries the string.
            /// </summary>
            public System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramGreetingDto>> GetGreetingsForTheUser(global::System.String authToken, global::System.String[] slugs, global::System.Threading.CancellationToken token)
            {
                // The slugs array fills a single slot, so an array of three slugs still yields a
                // three-element arguments array: authToken, slugs, token.
                var arguments = new object[] { authToken, slugs, token };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramGreetingDto>>)requestBuilder.BuildRestResultFuncForMethod("GetGreetingsForTheUser", new global::System.Type[] { typeof(global::System.String), typeof(global::System.String[]), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Explicit ILoyaltyProgramAdminApi form, with an identical body.
            /// </summary>
            System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramGreetingDto>> global::Lanmerio.Common.LoyaltyProgram.Services.Infrastructure.ILoyaltyProgramAdminApi.GetGreetingsForTheUser(global::System.String authToken, global::System.String[] slugs, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { authToken, slugs, token };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramGreetingDto>>)requestBuilder.BuildRestResultFuncForMethod("GetGreetingsForTheUser", new global::System.Type[] { typeof(global::System.String), typeof(global::System.String[]), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }
        }
}
}

namespace Refit.Implementation {
    internal static partial class GeneratedLanmerio_Common {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        partial class LanmerioCommonLoyaltyProgramServicesILoyaltyProgramApi
            : global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi
        {
            /// <summary>
            /// HttpClient shared by all nine loyalty calls of this instance.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores both dependencies; every method below reads them without further checks.
            /// </summary>
            public LanmerioCommonLoyaltyProgramServicesILoyaltyProgramApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// In this class, token80 is the string parameter and token is the CancellationToken.
            /// Each method keeps token80 first and the CancellationToken last.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.Balance.LoyaltyProgramBalanceResponseDto> Balance(global::System.String token80, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.Balance.LoyaltyProgramBalanceResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Balance", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Requests a LoyaltyProgramQrCodeResponseDto, using only token80 and the cancellation
            /// token.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramQrCodeResponseDto> QrCode(global::System.String token80, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramQrCodeResponseDto>)requestBuilder.BuildRestResultFuncForMethod("QrCode", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Sends a LoyaltyCardBlockDto along with token80. It returns the same
            /// LoyaltyProgramBlockCardResponseDto type as BlockAndReissueCard.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramBlockCardResponseDto> BlockCard(global::System.String token80, global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyCardBlockDto request, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, request, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramBlockCardResponseDto>)requestBuilder.BuildRestResultFuncForMethod("BlockCard", new global::System.Type[] { typeof(global::System.String), typeof(global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyCardBlockDto), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Takes the card number and CVV as two separate strings. The Type array therefore
            /// lists String three times, and the argument order is what tells them apart.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramBlockCardResponseDto> BlockAndReissueCard(global::System.String token80, global::System.String cardNumber, global::System.String cardCvvNumber, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, cardNumber, cardCvvNumber, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramBlockCardResponseDto>)requestBuilder.BuildRestResultFuncForMethod("BlockAndReissueCard", new global::System.Type[] { typeof(global::System.String), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Returns purchases as an IEnumerable of LoyaltyProgramPurchaseDto.
            /// </summary>
            public System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramPurchaseDto>> Purchases(global::System.String token80, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyProgramPurchaseDto>>)requestBuilder.BuildRestResultFuncForMethod("Purchases", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Looks up one transaction by transactionId, which sits in slot 1 between token80 and
            /// the cancellation token.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.TransactionDetailsDto> TransactionDetails(global::System.String token80, global::System.String transactionId, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, transactionId, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.TransactionDetailsDto>)requestBuilder.BuildRestResultFuncForMethod("TransactionDetails", new global::System.Type[] { typeof(global::System.String), typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Returns an IEnumerable of LoyaltyExpirationPointsResponseDto, unlike DelayedPoints
            /// below, which returns a single DTO.
            /// </summary>
            public System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyExpirationPointsResponseDto>> ExpirationPoints(global::System.String token80, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.IEnumerable<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyExpirationPointsResponseDto>>)requestBuilder.BuildRestResultFuncForMethod("ExpirationPoints", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// Returns a single LoyaltyDelayedPointsDTO from token80 alone.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyDelayedPointsDTO> DelayedPoints(global::System.String token80, global::System.Threading.CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyDelayedPointsDTO>)requestBuilder.BuildRestResultFuncForMethod("DelayedPoints", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }

            /// <summary>
            /// The request parameter is declared as Object, so any value compiles here. Method
            /// lookup uses typeof(Object) from the declaration, not the runtime type of the value
            /// passed.
            /// </summary>
            public System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyEnrollmentDto> Enrollment(global::System.String token80, global::System.Object request, global::System.Threading.CancellationToken token)
            {
                // Three slots: token80, the request object, and the cancellation token.
                var arguments = new object[] { token80, request, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.LoyaltyProgram.Dtos.LoyaltyEnrollmentDto>)requestBuilder.BuildRestResultFuncForMethod("Enrollment", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Object), typeof(global::System.Threading.CancellationToken)}
                )(Client, arguments));
            }
        }
}
}
