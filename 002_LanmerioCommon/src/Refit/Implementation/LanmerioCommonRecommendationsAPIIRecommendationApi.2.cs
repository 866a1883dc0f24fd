namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    /// <summary>
    /// The constructor and state of the IRecommendationApi client, whose methods are in
    /// LanmerioCommonRecommendationsAPIIRecommendationApi.cs; same shape as the other clients.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class LanmerioCommonRecommendationsAPIIRecommendationApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }

        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonRecommendationsAPIIRecommendationApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }
    }
}
#pragma warning restore
}
