/*
 * Implements IProductsApi for Refit through explicit interface members, so these methods can only
 * be reached through an IProductsApi reference. Each method boxes its parameter values into an
 * object array in declaration order. It then looks up the interface method and its Refit
 * attributes by name plus an array of parameter types. The delegate that comes back is invoked
 * with the stored HttpClient; it sends the request and deserializes the answer into the declared
 * task type. Client and requestBuilder are set once in the constructor and shared by every call.
 */
namespace Refit.Implementation
{
#pragma warning disable
internal static partial class GeneratedLanmerio_Common
{
    /// <summary>
    /// The constructor and state of the IProductsApi client, and the methods that
    /// Lanmerio.Common.AdminInfrastructureIncludingApi.cs does not hold; same shape as the other clients.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class LanmerioCommonEcomProductsIProductsApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }

        /// <summary>
        /// Refit request builder; every method below gets its delegate from it.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonEcomProductsIProductsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            // Both values are stored as given; the HttpClient's base address and handlers come
            // from whoever creates this client.
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <summary>
        /// First of two GetAllProductsByCategoryAsync overloads: it takes a category code, a
        /// nullable isAdult flag and a list of filter strings, and no access token.
        /// </summary>
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetAllProductsByCategoryAsync(global::System.String categoryCode, global::System.Int32 storeId, global::System.Int32 offset, global::System.String orderField, global::System.String orderDirection, global::System.Nullable<global::System.Boolean> isAdult, global::System.Collections.Generic.List<global::System.String> filters, global::System.Int32 perPage, global::System.Threading.CancellationToken cancellationToken)
        {
            var arguments = new object[] { categoryCode, storeId, offset, orderField, orderDirection, isAdult, filters, perPage, cancellationToken };
            // This type list is the only thing that separates this overload from the token-taking
            // one of the same name, so it must mirror the parameter list exactly. A null isAdult
            // still matches, because the lookup uses the declared type (Nullable of Boolean) and
            // not the runtime value.
            return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto>)requestBuilder.BuildRestResultFuncForMethod("GetAllProductsByCategoryAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Int32), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::System.Collections.Generic.List<global::System.String>), typeof(global::System.Int32), typeof(global::System.Threading.CancellationToken) }
            )(Client, arguments));
        }

        /// <summary>
        /// Second overload: it takes an access token, a deliveryAddressSelected flag and a
        /// ProductRequestDto in place of the category code, the nullable flag and the filter list.
        /// </summary>
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetAllProductsByCategoryAsync(global::System.String accessToken, global::System.Int32 storeId, global::System.Int32 offset, global::System.Boolean deliveryAddressSelected, global::System.String orderField, global::System.String orderDirection, global::Lanmerio.Common.Ecom.DTO.ProductRequestDto request, global::System.Int32 perPage, global::System.Threading.CancellationToken cancellationToken)
        {
            var arguments = new object[] { accessToken, storeId, offset, deliveryAddressSelected, orderField, orderDirection, request, perPage, cancellationToken };
            // Both overloads have nine parameters, so the lookup tells them apart by type alone.
            // For example, position four is Boolean here and String in the other overload, and
            // position seven is ProductRequestDto here and List of String there.
            return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto>)requestBuilder.BuildRestResultFuncForMethod("GetAllProductsByCategoryAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Int32), typeof(global::System.Boolean), typeof(global::System.String), typeof(global::System.String), typeof(global::Lanmerio.Common.Ecom.DTO.ProductRequestDto), typeof(global::System.Int32), typeof(global::System.Threading.CancellationToken) }
            )(Client, arguments));
        }

        /// <summary>
        /// Brand listing; its parameters match the first category overload, with a brand code in
        /// front.
        /// </summary>
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetAllProductsByBrandAsync(global::System.String brandCode, global::System.Int32 storeId, global::System.Int32 offset, global::System.String orderField, global::System.String orderDirection, global::System.Collections.Generic.List<global::System.String> filters, global::System.Nullable<global::System.Boolean> isAdult, global::System.Int32 perPage, global::System.Threading.CancellationToken cancellationToken)
        {
            // Unlike the category overload, filters comes before isAdult here. Both arrays follow
            // this method's own order, and copying the other method's order would break the lookup
            // or give each value to the wrong parameter.
            var arguments = new object[] { brandCode, storeId, offset, orderField, orderDirection, filters, isAdult, perPage, cancellationToken };
            return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductResultDto>)requestBuilder.BuildRestResultFuncForMethod("GetAllProductsByBrandAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Int32), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Collections.Generic.List<global::System.String>), typeof(global::System.Nullable<global::System.Boolean>), typeof(global::System.Int32), typeof(global::System.Threading.CancellationToken) }
            )(Client, arguments));
        }

        /// <summary>
        /// Product detail without an access token; productCode, storeId, gimaId and channel are
        /// passed through unchanged.
        /// </summary>
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetProductDetailWithoutTokenAsync(global::System.String productCode, global::System.Int32 storeId, global::System.String gimaId, global::System.String channel, global::System.Threading.CancellationToken cancellationToken)
        {
            var arguments = new object[] { productCode, storeId, gimaId, channel, cancellationToken };
            return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductDto>)requestBuilder.BuildRestResultFuncForMethod("GetProductDetailWithoutTokenAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Threading.CancellationToken) }
            )(Client, arguments));
        }

        /// <summary>
        /// Same detail lookup with an access token added as the first parameter, so its type list
        /// begins with two strings.
        /// </summary>
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetProductDetailWithTokenAsync(global::System.String accessToken, global::System.String productCode, global::System.Int32 storeId, global::System.String gimaId, global::System.String channel, global::System.Threading.CancellationToken cancellationToken)
        {
            var arguments = new object[] { accessToken, productCode, storeId, gimaId, channel, cancellationToken };
            return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductDto>)requestBuilder.BuildRestResultFuncForMethod("GetProductDetailWithTokenAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Threading.CancellationToken) }
            )(Client, arguments));
        }

        /// <summary>
        /// Accepts any IEnumerable of strings; the lookup names IEnumerable of String rather than
        /// the runtime collection type, so a List or an array passed in still reaches this method.
        /// </summary>
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductDto[]> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetProductsByGimaIdAsync(global::System.String merchantId, global::System.Collections.Generic.IEnumerable<global::System.String> gimaIds, global::System.Threading.CancellationToken cancellationToken)
        {
            var arguments = new object[] { merchantId, gimaIds, cancellationToken };
            // The reply is deserialized into an array of ProductDto, not a list.
            return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductDto[]>)requestBuilder.BuildRestResultFuncForMethod("GetProductsByGimaIdAsync", new global::System.Type[] { typeof(global::System.String), typeof(global::System.Collections.Generic.IEnumerable<global::System.String>), typeof(global::System.Threading.CancellationToken) }
            )(Client, arguments));
        }

        /// <summary>
        /// The only method in this class that takes no CancellationToken, so callers cannot cancel
        /// this request.
        /// </summary>
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductSortTypesDto> global::Lanmerio.Common.Ecom.Products.IProductsApi.GetSortTypes()
        {
            // With no parameters, both the argument array and the type array are empty, and the
            // empty type list selects the parameterless GetSortTypes.
            var arguments = new object[] {  };
            return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ProductSortTypesDto>)requestBuilder.BuildRestResultFuncForMethod("GetSortTypes", new global::System.Type[] {  }
            )(Client, arguments));
        }
    }
}
#pragma warning restore
}
