/*
 * Turns calls on the reviews interface into HTTP requests through Refit. The constructor stores an
 * HttpClient and an IRequestBuilder, and each method packs its arguments, looks up the builder's
 * function by method name and parameter types, runs it on the client, and casts the result. Unlike
 * a raw response message, each result here is a typed DTO task, so the response body reaches the
 * caller already deserialized. Each operation exists both as a public member and as an explicit
 * IReviewsEcomApi implementation with the same body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using System.Threading;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanmerio.Common.Reviews;
namespace Refit.Implementation
{
#pragma warning disable
partial class GeneratedLanmerio_Common
{
    // Lanmerio.Common.Reviews.IReviewsEcomApi
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    class LanmerioCommonReviewsIReviewsEcomApi
        : global::Lanmerio.Common.Reviews.IReviewsEcomApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }
        /// <summary>
        /// This is set once by the constructor and shared by all operations for their request
        /// lookups.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <inheritdoc />
        public LanmerioCommonReviewsIReviewsEcomApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            // The client is stored as given; every request goes out on this instance.
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public Task<global::Lanmerio.Common.Reviews.CheckAddingResponseDto> CheckAdding(string accessToken, int gimaId, string channel, global::System.Threading.CancellationToken token)
        {
            // gimaId is an int, so storing it in the object array boxes it. The lookup still
            // matches on the typeof(int) entry below, not on the boxed object.
            var arguments = new object[] { accessToken, gimaId, channel, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("CheckAdding", new global::System.Type[] { typeof(string), typeof(int), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            // The cast expects a task of CheckAddingResponseDto, which Refit produces by
            // deserializing the response body before the task completes.
            return (Task<global::Lanmerio.Common.Reviews.CheckAddingResponseDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::Lanmerio.Common.Reviews.UploadImagesResponseDto> UploadImages(string accessToken, global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart> streams, global::System.Threading.CancellationToken token)
        {
            // streams is passed as the caller's sequence. Each StreamPart is Refit's multipart
            // part type, carrying a stream together with a file name and content type.
            var arguments = new object[] { accessToken, streams, token };
            // The key names IEnumerable<StreamPart>, so any sequence of parts the caller supplies
            // resolves to this same function.
            var func = requestBuilder.BuildRestResultFuncForMethod("UploadImages", new global::System.Type[] { typeof(string), typeof(global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart>), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::Lanmerio.Common.Reviews.UploadImagesResponseDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto> Create(string accessToken, global::Lanmerio.Common.Reviews.ReviewCreateRequestDto body, global::System.Threading.CancellationToken token)
        {
            // accessToken comes first and body second, matching the order of the type list below.
            var arguments = new object[] { accessToken, body, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("Create", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Reviews.ReviewCreateRequestDto), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Reviews.CheckAddingResponseDto> global::Lanmerio.Common.Reviews.IReviewsEcomApi.CheckAdding(string accessToken, int gimaId, string channel, global::System.Threading.CancellationToken token)
        {
            // Interface callers reach this body; it matches the public CheckAdding, including the
            // typeof(int) entry.
            var arguments = new object[] { accessToken, gimaId, channel, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("CheckAdding", new global::System.Type[] { typeof(string), typeof(int), typeof(string), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::Lanmerio.Common.Reviews.CheckAddingResponseDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Reviews.UploadImagesResponseDto> global::Lanmerio.Common.Reviews.IReviewsEcomApi.UploadImages(string accessToken, global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart> streams, global::System.Threading.CancellationToken token)
        {
            // This mirrors the public UploadImages lookup.
            var arguments = new object[] { accessToken, streams, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("UploadImages", new global::System.Type[] { typeof(string), typeof(global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart>), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::Lanmerio.Common.Reviews.UploadImagesResponseDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        global::System.Threading.Tasks.Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto> global::Lanmerio.Common.Reviews.IReviewsEcomApi.Create(string accessToken, global::Lanmerio.Common.Reviews.ReviewCreateRequestDto body, global::System.Threading.CancellationToken token)
        {
            // This mirrors the public Create lookup, returning an AddReviewResponseDto task.
            var arguments = new object[] { accessToken, body, token };
            var func = requestBuilder.BuildRestResultFuncForMethod("Create", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Reviews.ReviewCreateRequestDto), typeof(global::System.Threading.CancellationToken) } );
            return (Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto>)func(Client, arguments);
        }
    }
}
}
#pragma warning restore
