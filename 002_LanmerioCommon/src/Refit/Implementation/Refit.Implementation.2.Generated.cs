/*
 * Implements the Refit interfaces IStoreApi, ICheckoutApi, ICarsApi and IEcomApi as thin proxies
 * over an HttpClient. Every method packs its parameters into an object array in declaration order.
 * It then asks the IRequestBuilder for the request function registered under the method's name and
 * exact parameter type list, invokes that function at once with Client and the array, and casts
 * the returned object to the declared Task type. The checkout, cars and e-commerce classes take
 * their client and builder in the constructor and keep them in read-only members, so calls share
 * no other state and may run in any order. Interface-typed callers reach the explicit
 * implementations, which build the same lookup key as the public methods with matching signatures.
 */
#pragma warning disable
namespace Refit.Implementation {
    using Lanmerio.Common.Ecom;
    using Lanmerio.Common.Ecom.Address;
    using Lanmerio.Common.Ecom.Address.DTO;
    using Lanmerio.Common.Ecom.Cart;
    using Lanmerio.Common.Ecom.DTO;
    using Refit;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    internal static partial class GeneratedLanmerio_Common
    {
        private partial class LanmerioCommonEcomAddressIStoreApi : Lanmerio.Common.Ecom.Address.IStoreApi
        {
            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.Address.DTO.ReceiveMethodsResponseDTO> GetReceiveMethods(string token80, double? lat, double? lon, System.Threading.CancellationToken cancellationToken)
            {
                // Order matters: the builder's function reads this array by position, so it must
                // line up with the Type array below. A lat or lon with no value boxes to a null
                // element; otherwise it boxes to a plain double.
                var arguments = new object[] { token80, lat, lon, cancellationToken };
                // The lookup key is the name plus the type list string, double?, double?,
                // CancellationToken; it is fixed by the signature and does not depend on whether
                // lat or lon are null. The cast throws InvalidCastException if the function yields
                // a different task type. Client and requestBuilder are read on every call, so both
                // must be set by then.
                return ((Task<Lanmerio.Common.Ecom.Address.DTO.ReceiveMethodsResponseDTO>)requestBuilder.BuildRestResultFuncForMethod("GetReceiveMethods", new Type[] { typeof(string), typeof(double?), typeof(double?), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Calls made through an IStoreApi reference land in this explicit implementation. It
            /// repeats the public method's work, so a change to one must be copied to the other, or
            /// the two call paths will send different requests.
            /// </summary>
            Task<Lanmerio.Common.Ecom.Address.DTO.ReceiveMethodsResponseDTO> IStoreApi.GetReceiveMethods(string token80, double? lat, double? lon, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, lat, lon, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.Address.DTO.ReceiveMethodsResponseDTO>)requestBuilder.BuildRestResultFuncForMethod("GetReceiveMethods", new Type[] { typeof(string), typeof(double?), typeof(double?), typeof(CancellationToken) })(Client, arguments);
            }
        }

        /// <inheritdoc />
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        private class LanmerioCommonEcomCartICheckoutApi : Lanmerio.Common.Ecom.Cart.ICheckoutApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Resolves each interface method to a request function. It is assigned once in the
            /// constructor and never reassigned, so an instance uses the same builder for its whole
            /// life.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonEcomCartICheckoutApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Passed as the first argument to every request function, so all checkout calls go
                // through this one HttpClient and whatever configuration it carries.
                Client = client;
                // No null check is made here; a null builder only surfaces on the first API call,
                // as a NullReferenceException.
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CheckoutDto> Data(string cmdToken, string body, System.Threading.CancellationToken cancellationToken)
            {
                // body is a plain string element, not a DTO, which is why its slot in the type
                // list is typeof(string).
                var arguments = new object[] { cmdToken, body, cancellationToken };
                // Key ("Data", [string, string, CancellationToken]); the task completes with the
                // CheckoutDto that the builder's function produces.
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutDto>)requestBuilder.BuildRestResultFuncForMethod("Data", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CheckoutCommitResultDto> Commit(string cmdToken, Lanmerio.Common.Ecom.DTO.CheckoutCommitDto data, System.Threading.CancellationToken cancellationToken)
            {
                // data is stored as a reference to the caller's object; a null data goes into the
                // array as a null element.
                var arguments = new object[] { cmdToken, data, cancellationToken };
                // The Type array names CheckoutCommitDto by its declared type, not data.GetType(),
                // so an instance of a derived type still matches the method signature.
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutCommitResultDto>)requestBuilder.BuildRestResultFuncForMethod("Commit", new Type[] { typeof(string), typeof(Lanmerio.Common.Ecom.DTO.CheckoutCommitDto), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CheckoutSegmentResponseDto> Segment(string cmdToken, System.Threading.CancellationToken cancellationToken)
            {
                // Only two entries: Segment takes nothing beyond the token, so the array holds
                // just cmdToken and the cancellation token.
                var arguments = new object[] { cmdToken, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutSegmentResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Segment", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CheckoutPointsResponseDto> Points(string cmdToken, System.Threading.CancellationToken cancellationToken)
            {
                // Same two-entry shape as Segment; only the name in the key tells the two requests
                // apart.
                var arguments = new object[] { cmdToken, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutPointsResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Points", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto> OrderData(string cmdToken, string orderId, System.Threading.CancellationToken cancellationToken)
            {
                // Single-id form of the OrderData overload pair.
                var arguments = new object[] { cmdToken, orderId, cancellationToken };
                // Key ("OrderData", [string, string, CancellationToken]) selects this overload.
                // The array overload below differs only in its second type, typeof(string[]), and
                // that difference is what keeps the two from resolving to the same function.
                return (Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto>)requestBuilder.BuildRestResultFuncForMethod("OrderData", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto[]> OrderData(string cmdToken, string[] orderId, System.Threading.CancellationToken cancellationToken)
            {
                // The whole orderId array is one element, so arguments always has three entries
                // whatever the number of ids; two ids still give [cmdToken, string[2], token].
                var arguments = new object[] { cmdToken, orderId, cancellationToken };
                // If the second key entry were typeof(string), the single-id function would come
                // back and this cast to an array task would throw.
                return (Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto[]>)requestBuilder.BuildRestResultFuncForMethod("OrderData", new Type[] { typeof(string), typeof(string[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// The explicit ICheckoutApi members from here on mirror the public methods above, one
            /// for one. Callers holding an ICheckoutApi reference reach these, other callers reach
            /// the public ones, and both build the same key.
            /// </summary>
            Task<Lanmerio.Common.Ecom.DTO.CheckoutDto> Lanmerio.Common.Ecom.Cart.ICheckoutApi.Data(string cmdToken, string body, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, body, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutDto>)requestBuilder.BuildRestResultFuncForMethod("Data", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Same key as the public Commit, so both paths use the request function the builder
            /// returns for it.
            /// </summary>
            Task<Lanmerio.Common.Ecom.DTO.CheckoutCommitResultDto> Lanmerio.Common.Ecom.Cart.ICheckoutApi.Commit(string cmdToken, Lanmerio.Common.Ecom.DTO.CheckoutCommitDto data, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, data, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutCommitResultDto>)requestBuilder.BuildRestResultFuncForMethod("Commit", new Type[] { typeof(string), typeof(Lanmerio.Common.Ecom.DTO.CheckoutCommitDto), typeof(CancellationToken) })(Client, arguments);
            }

            Task<Lanmerio.Common.Ecom.DTO.CheckoutSegmentResponseDto> Lanmerio.Common.Ecom.Cart.ICheckoutApi.Segment(string cmdToken, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutSegmentResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Segment", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            Task<Lanmerio.Common.Ecom.DTO.CheckoutPointsResponseDto> Lanmerio.Common.Ecom.Cart.ICheckoutApi.Points(string cmdToken, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CheckoutPointsResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Points", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Explicit single-id OrderData; overload resolution on the interface picks it when the
            /// second argument is a string.
            /// </summary>
            Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto> Lanmerio.Common.Ecom.Cart.ICheckoutApi.OrderData(string cmdToken, string orderId, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, orderId, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto>)requestBuilder.BuildRestResultFuncForMethod("OrderData", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Explicit array OrderData; a string[] argument on the interface lands here, keyed
            /// with typeof(string[]).
            /// </summary>
            Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto[]> Lanmerio.Common.Ecom.Cart.ICheckoutApi.OrderData(string cmdToken, string[] orderId, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cmdToken, orderId, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.OrderDetailsDto[]>)requestBuilder.BuildRestResultFuncForMethod("OrderData", new Type[] { typeof(string), typeof(string[]), typeof(CancellationToken) })(Client, arguments);
            }
        }

        /// <inheritdoc />
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        private class LanmerioCommonEcomICarsApi : Lanmerio.Common.Ecom.ICarsApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Same role as in the checkout class: set once in the constructor, then read on each
            /// call.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonEcomICarsApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Every Cars and UpdateCars call is sent through this client.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CarsResponse> Cars(string token80, System.Threading.CancellationToken cancellationToken)
            {
                // token80 is the only value sent; the response depends on the token passed.
                var arguments = new object[] { token80, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CarsResponse>)requestBuilder.BuildRestResultFuncForMethod("Cars", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CarsResponse> UpdateCars(string token80, Lanmerio.Common.Ecom.DTO.SetCarsRequest request, System.Threading.CancellationToken cancellationToken)
            {
                // request is the second element, matching typeof(SetCarsRequest) in the key. The
                // call returns the same CarsResponse type as Cars.
                var arguments = new object[] { token80, request, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CarsResponse>)requestBuilder.BuildRestResultFuncForMethod("UpdateCars", new Type[] { typeof(string), typeof(Lanmerio.Common.Ecom.DTO.SetCarsRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Explicit ICarsApi Cars, with the same key and array as the public method; keep the
            /// two in step.
            /// </summary>
            Task<Lanmerio.Common.Ecom.DTO.CarsResponse> Lanmerio.Common.Ecom.ICarsApi.Cars(string token80, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CarsResponse>)requestBuilder.BuildRestResultFuncForMethod("Cars", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Explicit ICarsApi UpdateCars, again with the same key and array as its public
            /// counterpart.
            /// </summary>
            Task<Lanmerio.Common.Ecom.DTO.CarsResponse> Lanmerio.Common.Ecom.ICarsApi.UpdateCars(string token80, Lanmerio.Common.Ecom.DTO.SetCarsRequest request, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, request, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CarsResponse>)requestBuilder.BuildRestResultFuncForMethod("UpdateCars", new Type[] { typeof(string), typeof(Lanmerio.Common.Ecom.DTO.SetCarsRequest), typeof(CancellationToken) })(Client, arguments);
            }
        }

        /// <inheritdoc />
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        private partial class LanmerioCommonEcomIEcomApi : Lanmerio.Common.Ecom.IEcomApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Shared by every method below; no method reassigns it.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonEcomIEcomApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Client is exposed read-only, so all catalogue and cart requests from this
                // instance use the same HttpClient.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>> TopCategories(int storeId, string promoOnly, string activeOnly, string showHidden, string cashbackOnly, System.Threading.CancellationToken cancellationToken)
            {
                // storeId is boxed into the array and the four flags are strings, not bools. For
                // example, TopCategories(5, "true", null, null, null, ct) yields [5, "true", null,
                // null, null, ct], with the unset flags carried as null elements.
                var arguments = new object[] { storeId, promoOnly, activeOnly, showHidden, cashbackOnly, cancellationToken };
                // Six-entry type list. Reordering the flag parameters in the signature needs the
                // same change in both arrays here and in the explicit version.
                return (Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>>)requestBuilder.BuildRestResultFuncForMethod("TopCategories", new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>> Categories(int storeId, string categoryCode, string showHidden, string activeOnly, System.Threading.CancellationToken cancellationToken)
            {
                // Here showHidden comes before activeOnly, the reverse of TopCategories. The array
                // follows this method's own order, which is what the positional function expects.
                var arguments = new object[] { storeId, categoryCode, showHidden, activeOnly, cancellationToken };
                return (Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>>)requestBuilder.BuildRestResultFuncForMethod("Categories", new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CategoriesPreviewDto> CategoriesPreview(int storeId, string categoryCode, System.Threading.CancellationToken cancellationToken)
            {
                // Two data elements, storeId boxed as int and categoryCode; the key is
                // ("CategoriesPreview", [int, string, CancellationToken]).
                var arguments = new object[] { storeId, categoryCode, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CategoriesPreviewDto>)requestBuilder.BuildRestResultFuncForMethod("CategoriesPreview", new Type[] { typeof(int), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.BrandResponseDto> Brand(int storeId, string brand, System.Threading.CancellationToken cancellationToken)
            {
                // Same int-and-string shape as CategoriesPreview; only the method name and result
                // type in the cast differ.
                var arguments = new object[] { storeId, brand, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.BrandResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Brand", new Type[] { typeof(int), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CartDto> Cart(string token80, System.Threading.CancellationToken cancellationToken)
            {
                // Cart and CartNoCache share this argument shape and the CartDto result.
                var arguments = new object[] { token80, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CartDto>)requestBuilder.BuildRestResultFuncForMethod("Cart", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.StampDiscountDto> CartStampDiscount(string token80, System.Threading.CancellationToken cancellationToken)
            {
                // Same token-only shape, but the result is cast to a StampDiscountDto task.
                var arguments = new object[] { token80, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.StampDiscountDto>)requestBuilder.BuildRestResultFuncForMethod("CartStampDiscount", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CartDto> CartNoCache(string token80, System.Threading.CancellationToken cancellationToken)
            {
                // Identical types to Cart, so only the name "CartNoCache" in the key separates the
                // two, letting them map to different requests.
                var arguments = new object[] { token80, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CartDto>)requestBuilder.BuildRestResultFuncForMethod("CartNoCache", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.Cart.CartResponse> CartMerchantNoAuth(Lanmerio.Common.Ecom.DTO.CartItemNotAuthRequest cartItemNotAuthRequest, System.Threading.CancellationToken cancellationToken)
            {
                // Unlike the other cart methods, no token80 is passed; the request object is the
                // only data element.
                var arguments = new object[] { cartItemNotAuthRequest, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.Cart.CartResponse>)requestBuilder.BuildRestResultFuncForMethod("CartMerchantNoAuth", new Type[] { typeof(Lanmerio.Common.Ecom.DTO.CartItemNotAuthRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CartItemChangedDto> AddOrDeleteCartItem(string token80, Lanmerio.Common.Ecom.DTO.CartItemRequest cartItemRequest, System.Threading.CancellationToken cancellationToken)
            {
                // token80 first, then the CartItemRequest. The key lists the request's declared
                // type, so a derived instance still resolves to this method.
                var arguments = new object[] { token80, cartItemRequest, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CartItemChangedDto>)requestBuilder.BuildRestResultFuncForMethod("AddOrDeleteCartItem", new Type[] { typeof(string), typeof(Lanmerio.Common.Ecom.DTO.CartItemRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<object> AddCommentToItem(string token80, Lanmerio.Common.Ecom.DTO.CartItemAddCommentRequest cartItemRequest, System.Threading.CancellationToken cancellationToken)
            {
                // The parameter is named cartItemRequest but typed CartItemAddCommentRequest, and
                // the Type array uses that declared type.
                var arguments = new object[] { token80, cartItemRequest, cancellationToken };
                // The result is typed as object, so callers get whatever value the builder's
                // function yields, with no fixed DTO shape.
                return (Task<object>)requestBuilder.BuildRestResultFuncForMethod("AddCommentToItem", new Type[] { typeof(string), typeof(Lanmerio.Common.Ecom.DTO.CartItemAddCommentRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CartClearResponseDto> ClearCart(string token80, System.Threading.CancellationToken cancellationToken)
            {
                // Token-only shape; the result is a CartClearResponseDto task.
                var arguments = new object[] { token80, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CartClearResponseDto>)requestBuilder.BuildRestResultFuncForMethod("ClearCart", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<Lanmerio.Common.Ecom.DTO.CartClearResponseDto> ClearAdultProductFromCart(string token80, System.Threading.CancellationToken cancellationToken)
            {
                // Same shape and result type as ClearCart; only the method name in the key
                // differs.
                var arguments = new object[] { token80, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CartClearResponseDto>)requestBuilder.BuildRestResultFuncForMethod("ClearAdultProductFromCart", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Calls through IEcomApi to TopCategories land here, not on the public method with the
            /// same signature, so edits must be made in both.
            /// </summary>
            System.Threading.Tasks.Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>> Lanmerio.Common.Ecom.IEcomApi.TopCategories(int storeId, string promoOnly, string activeOnly, string showHidden, string cashbackOnly, System.Threading.CancellationToken cancellationToken)
            {
                // Same six-element order as the public version: storeId, promoOnly, activeOnly,
                // showHidden, cashbackOnly, token.
                var arguments = new object[] { storeId, promoOnly, activeOnly, showHidden, cashbackOnly, cancellationToken };
                return (Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>>)requestBuilder.BuildRestResultFuncForMethod("TopCategories", new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Explicit Categories keeps the showHidden-before-activeOnly order of its public
            /// counterpart.
            /// </summary>
            System.Threading.Tasks.Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>> Lanmerio.Common.Ecom.IEcomApi.Categories(int storeId, string categoryCode, string showHidden, string activeOnly, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { storeId, categoryCode, showHidden, activeOnly, cancellationToken };
                return (Task<System.Collections.Generic.List<Lanmerio.Common.Ecom.DTO.CategoryDto>>)requestBuilder.BuildRestResultFuncForMethod("Categories", new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// Explicit CategoriesPreview, sharing the public method's key.
            /// </summary>
            System.Threading.Tasks.Task<Lanmerio.Common.Ecom.DTO.CategoriesPreviewDto> Lanmerio.Common.Ecom.IEcomApi.CategoriesPreview(int storeId, string categoryCode, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { storeId, categoryCode, cancellationToken };
                return (Task<Lanmerio.Common.Ecom.DTO.CategoriesPreviewDto>)requestBuilder.BuildRestResultFuncForMethod("CategoriesPreview", new Type[] { typeof(int), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
