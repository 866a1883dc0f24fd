/*
 * Implements the price-check interface by forwarding its one call to Refit. The request builder
 * turns the interface method and its attributes into a delegate. That delegate builds the HTTP
 * request from the argument values, sends it on the stored HttpClient and deserializes the reply
 * into a list of PriceCheckerResponseDto.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Ecom.PriceChecker.IPriceCheckerApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonEcomPriceCheckerIPriceCheckerApi
        : global::Lanmerio.Common.Ecom.PriceChecker.IPriceCheckerApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Refit request builder that every call here asks for a ready-made delegate instead of
        /// building the request itself.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonEcomPriceCheckerIPriceCheckerApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerResponseDto>> ProductByEan(global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerRequestDto requestDto, CancellationToken token)
        {
            // Values go in the same order as the interface method's parameters because Refit
            // matches them by position; the CancellationToken is used to cancel the send and is
            // not request data.
            var arguments = new object[] { requestDto, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("ProductByEan", new global::System.Type[] { typeof(global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerRequestDto), typeof(CancellationToken) } );
            // The delegate returns object, so the cast must name the interface's return type
            // exactly.
            return (Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerResponseDto>>)func(Client, arguments);
        }
    }
}
}
