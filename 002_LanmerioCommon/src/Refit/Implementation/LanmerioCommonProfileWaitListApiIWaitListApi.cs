/*
 * Implements the wait-list interface with four calls: add a product, delete a product, list
 * wait-list products, and get a notification. Each call takes a string cmdToken, a request DTO
 * from WaitListDtos and a CancellationToken, and boxes them in that order. The Refit request
 * builder supplies the delegate for the interface method with that name and those types. The
 * delegate sends the request on the shared HttpClient and deserializes the matching response DTO.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Profile.WaitList.Api;

namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Profile.WaitList.Api.IWaitListApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonProfileWaitListApiIWaitListApi
        : global::Lanmerio.Common.Profile.WaitList.Api.IWaitListApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// Refit request builder set in the constructor and used by all four methods.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonProfileWaitListApiIWaitListApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<WaitListDtos.AddDto> AddProduct(string cmdToken, WaitListDtos.AddRequestDto body, CancellationToken cancellationToken)
        {
            // The cmdToken and the body go where the interface method's attributes place them;
            // this array only has to keep the parameter order.
            var arguments = new object[] { cmdToken, body, cancellationToken };
            // The type list names AddRequestDto, so it must change whenever the interface method's
            // body type changes, or the lookup no longer matches.
            var func = requestBuilder.BuildRestResultFuncForMethod("AddProduct", new global::System.Type[] { typeof(string), typeof(WaitListDtos.AddRequestDto), typeof(CancellationToken) } );
            return (Task<WaitListDtos.AddDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<WaitListDtos.DeleteDto> DeleteProduct(string cmdToken, WaitListDtos.DeleteRequestDto body, CancellationToken cancellationToken)
        {
            var arguments = new object[] { cmdToken, body, cancellationToken };
            // Same string, DTO and token shape as AddProduct; the method name and DeleteRequestDto
            // select the delete request.
            var func = requestBuilder.BuildRestResultFuncForMethod("DeleteProduct", new global::System.Type[] { typeof(string), typeof(WaitListDtos.DeleteRequestDto), typeof(CancellationToken) } );
            return (Task<WaitListDtos.DeleteDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<WaitListDtos.WaitListProductsDto> WaitListProducts(string cmdToken, WaitListDtos.WaitListRequestDto body, CancellationToken cancellationToken)
        {
            // The arguments follow the same three-part order as the other calls.
            var arguments = new object[] { cmdToken, body, cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("WaitListProducts", new global::System.Type[] { typeof(string), typeof(WaitListDtos.WaitListRequestDto), typeof(CancellationToken) } );
            // The reply is deserialized into a WaitListProductsDto.
            return (Task<WaitListDtos.WaitListProductsDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<WaitListDtos.NotificationResponseDto> GetNotification(string cmdToken, WaitListDtos.NotificationRequestDto body, CancellationToken cancellationToken)
        {
            var arguments = new object[] { cmdToken, body, cancellationToken };
            // The method name and NotificationRequestDto select GetNotification's attributes.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetNotification", new global::System.Type[] { typeof(string), typeof(WaitListDtos.NotificationRequestDto), typeof(CancellationToken) } );
            // The cast must match the interface's return type, NotificationResponseDto.
            return (Task<WaitListDtos.NotificationResponseDto>)func(Client, arguments);
        }
    }
}
}
