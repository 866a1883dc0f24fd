namespace Refit.Implementation
{
#pragma warning disable
internal static partial class GeneratedLanmerio_Common
{
    /// <summary>
    /// The constructor and state of the IProductsApi client, whose methods are in
    /// Lanmerio.Common.AdminInfrastructureIncludingApi.cs; same shape as the other clients.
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

        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonEcomProductsIProductsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }
    }
}
#pragma warning restore
}
