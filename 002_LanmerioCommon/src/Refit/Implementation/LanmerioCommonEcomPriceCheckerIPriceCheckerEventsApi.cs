/*
 * Implements the price-check events interface, whose two Events overloads differ only in the DTO
 * they send. Each call packs the string token, the DTO and the CancellationToken into an array in
 * parameter order. It asks the Refit request builder for the delegate of the matching interface
 * method, then runs that delegate on the shared HttpClient to send the request and deserialize a
 * list of PriceCheckerResponseDto.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Ecom.PriceChecker.IPriceCheckerEventsApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonEcomPriceCheckerIPriceCheckerEventsApi
        : global::Lanmerio.Common.Ecom.PriceChecker.IPriceCheckerEventsApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Refit request builder shared by both overloads; it is set once in the constructor.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonEcomPriceCheckerIPriceCheckerEventsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerResponseDto>> Events(string token, global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerMiddleWareEventDto requestDto, CancellationToken cancellationToken)
        {
            // The attributes on the interface method decide where the string token and the DTO go
            // in the request; this array only has to follow the parameter order.
            var arguments = new object[] { token, requestDto, cancellationToken };
            // Both methods are named Events, so this type list is what picks the overload; listing
            // PriceCheckerMiddleWareEventDto here selects this method's attributes rather than
            // those of its sibling.
            var func = requestBuilder.BuildRestResultFuncForMethod("Events", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerMiddleWareEventDto), typeof(CancellationToken) } );
            return (Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerResponseDto>>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerResponseDto>> Events(string token, global::Lanmerio.Common.Ecom.PriceChecker.Dto.PriceCheckerMiddleWareEventDtoAfterOpenPricechecker requestDto, CancellationToken cancellationToken)
        {
            var arguments = new object[] { token, requestDto, cancellationToken };
            // Same lookup keyed on PriceCheckerMiddleWareEventDtoAfterOpenPricechecker; the name
            // alone is ambiguous, so this list must stay in step with the parameters above.
            var func = requestBuilder.BuildRestResultFuncForMethod("Events", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Ecom.PriceChecker.Dto.PriceCheckerMiddleWareEventDtoAfterOpenPricechecker), typeof(CancellationToken) } );
            return (Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Ecom.PriceChecker.PriceCheckerResponseDto>>)func(Client, arguments);
        }
    }
}
}
