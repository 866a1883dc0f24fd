/*
 * Implements the user-cards interface with three calls: list tokens for an account id,
 * create-and-validate a token, and delete a token. Each method packs its arguments in parameter
 * order and asks the Refit request builder for the delegate of the interface method with the same
 * name and parameter types. It then runs that delegate on the shared HttpClient to send the
 * request and deserialize the typed response DTO.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Profile.UserCards.IUserCardsApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonProfileUserCardsIUserCardsApi
        : global::Lanmerio.Common.Profile.UserCards.IUserCardsApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Refit request builder shared by the three methods.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonProfileUserCardsIUserCardsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::Lanmerio.Common.Profile.UserCards.DTO.TokenListResponseDto> Tokens(string magentoAccountId, CancellationToken cancellationToken)
        {
            // magentoAccountId is placed in the request according to the interface method's
            // attributes.
            var arguments = new object[] { magentoAccountId, cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("Tokens", new global::System.Type[] { typeof(string), typeof(CancellationToken) } );
            // The reply is deserialized into a TokenListResponseDto.
            return (Task<global::Lanmerio.Common.Profile.UserCards.DTO.TokenListResponseDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::Lanmerio.Common.Profile.UserCards.DTO.CreateTokenResponseDto> CreateTokenValidate(global::Lanmerio.Common.Profile.UserCards.DTO.CreateTokenRequestDto requestDto, CancellationToken cancellationToken)
        {
            // The request DTO is handed over as is; the interface method's attributes decide how
            // it is written into the request.
            var arguments = new object[] { requestDto, cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateTokenValidate", new global::System.Type[] { typeof(global::Lanmerio.Common.Profile.UserCards.DTO.CreateTokenRequestDto), typeof(CancellationToken) } );
            // The cast must match the interface's declared return type, CreateTokenResponseDto.
            return (Task<global::Lanmerio.Common.Profile.UserCards.DTO.CreateTokenResponseDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::Lanmerio.Common.Profile.UserCards.DTO.DeleteTokenResponseDto> DeleteToken(global::Lanmerio.Common.Profile.UserCards.DTO.DeleteTokenRequestDto request, CancellationToken cancellationToken)
        {
            // Deleting takes a request DTO rather than a bare id; the DTO is passed through
            // unchanged.
            var arguments = new object[] { request, cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("DeleteToken", new global::System.Type[] { typeof(global::Lanmerio.Common.Profile.UserCards.DTO.DeleteTokenRequestDto), typeof(CancellationToken) } );
            // The reply is deserialized into a DeleteTokenResponseDto.
            return (Task<global::Lanmerio.Common.Profile.UserCards.DTO.DeleteTokenResponseDto>)func(Client, arguments);
        }
    }
}
}
