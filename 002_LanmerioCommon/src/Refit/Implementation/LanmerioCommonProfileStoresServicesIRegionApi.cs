/*
 * Implements the region interface with a single call. The request builder turns the GetRegions
 * interface method into a delegate, which sends the request on the stored HttpClient and
 * deserializes a list of FullRegionDto.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Profile.Stores.Services.IRegionApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonProfileStoresServicesIRegionApi
        : global::Lanmerio.Common.Profile.Stores.Services.IRegionApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Refit request builder that supplies the delegate; it is set once in the constructor.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonProfileStoresServicesIRegionApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullRegionDto>> GetRegions(CancellationToken cancellationToken)
        {
            // The CancellationToken is the only argument and cancels the send; the request carries
            // no caller data.
            var arguments = new object[] { cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetRegions", new global::System.Type[] { typeof(CancellationToken) } );
            // The cast must name the interface's return type exactly, because the delegate returns
            // object.
            return (Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Profile.Stores.Dto.FullRegionDto>>)func(Client, arguments);
        }
    }
}
}
