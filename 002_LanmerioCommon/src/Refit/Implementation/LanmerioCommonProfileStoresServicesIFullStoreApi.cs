/*
 * Implements the store interface: the store list, a single store by id, the service list and the
 * self-scan store list. Each method boxes its arguments in parameter order and looks up the
 * matching interface method in the Refit request builder by name and parameter types. It then runs
 * the returned delegate on the shared HttpClient, which sends the request and deserializes the
 * reply into the interface's return type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Profile.Stores.Services.IFullStoreApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonProfileStoresServicesIFullStoreApi
        : global::Lanmerio.Common.Profile.Stores.Services.IFullStoreApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Refit request builder set in the constructor and used by all four methods.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonProfileStoresServicesIFullStoreApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreDto>> GetStores(CancellationToken cancellationToken)
        {
            // Only the CancellationToken is passed; Refit uses it to cancel the send, so no caller
            // data goes into the request.
            var arguments = new object[] { cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStores", new global::System.Type[] { typeof(CancellationToken) } );
            // The cast must match the interface's return type, a list of FullStoreDto.
            return (Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreDto>>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreDto> GetStore(int storeId, CancellationToken cancellationToken)
        {
            // storeId is boxed as an int; the interface method's attributes decide where it
            // appears in the request.
            var arguments = new object[] { storeId, cancellationToken };
            // The type list of int and CancellationToken locates GetStore by its exact signature.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStore", new global::System.Type[] { typeof(int), typeof(CancellationToken) } );
            // Returns a single FullStoreDto, unlike the lists returned by the other three methods.
            return (Task<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreServiceDto>> GetAllServicesAsync(string userAgent, CancellationToken cancellationToken)
        {
            // userAgent is a plain string; where it lands in the request is set by the interface
            // method's attributes.
            var arguments = new object[] { userAgent, cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAllServicesAsync", new global::System.Type[] { typeof(string), typeof(CancellationToken) } );
            // The reply is deserialized into a list of FullStoreServiceDto.
            return (Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreServiceDto>>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreDto>> GetSelfScanStores(CancellationToken cancellationToken)
        {
            // Same argument shape as GetStores, a CancellationToken only, but a different
            // interface method and so a different request.
            var arguments = new object[] { cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSelfScanStores", new global::System.Type[] { typeof(CancellationToken) } );
            return (Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullStoreDto>>)func(Client, arguments);
        }
    }
}
}
