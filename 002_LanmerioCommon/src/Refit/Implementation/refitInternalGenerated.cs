/*
 * Implements five client interfaces as private nested classes, each holding an HttpClient and a
 * Refit IRequestBuilder, and adds a small cache of reusable collection-change event arguments.
 * Every interface method copies its parameters into an object array. It then asks the builder for
 * the request function that matches the method name and parameter types, runs that function
 * against the stored client, and casts the returned object to the method's Task type. The classes
 * share no state. With nullable checks disabled here, nothing rejects null arguments before they
 * reach the builder.
 */
#nullable disable
#pragma warning disable

namespace Refit.Implementation
{
    #pragma warning disable
    [global::System.Reflection.ObfuscationAttribute(Exclude = true)]
    internal static partial class GeneratedLanmerio_Common
    {
        /// <summary>
        /// Excluded from coverage, stepped over by the debugger as non-user code and hidden from
        /// editor completion, so the only intended way in is the interface it implements.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonReviewsIReviewsMneniyaApi
            : global::Lanmerio.Common.Reviews.IReviewsMneniyaApi
        {
            /// <summary>
            /// Passed to the builder's function on every call, so any base address, default headers
            /// or timeout set on this client apply to each request.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Kept for the object's lifetime and consulted on every call; a null builder surfaces
            /// as a NullReferenceException on the first call, not at construction.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores both references without validation; the same client and builder serve every
            /// method of this instance.
            /// </summary>
            public LanmerioCommonReviewsIReviewsMneniyaApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Public counterpart of the interface method below, with an identical body, so calls
            /// on the concrete type and calls through the interface produce the same request.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto> AddReview(string clientId, string sku, global::Lanmerio.Common.Reviews.AddReviewRequestDto body, global::System.Threading.CancellationToken token)
            {
                // The order here must match both the interface signature and the Type array below,
                // because the builder's function reads arguments by position: clientId at index 0,
                // sku at 1, body at 2 and token at 3.
                object[] arguments = new object[] { clientId, sku, body, token };
                // The name plus the four parameter types select the interface method whose request
                // description the builder uses. The function returns object, and the cast to Task
                // of AddReviewResponseDto throws InvalidCastException if the builder produced a
                // different task type.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto>)requestBuilder.BuildRestResultFuncForMethod("AddReview", new global::System.Type[] { typeof(string), typeof(string), typeof(global::Lanmerio.Common.Reviews.AddReviewRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Explicit implementation reached when callers hold the interface type; any change to
            /// the interface signature must be mirrored here, in the public copy and in both Type
            /// arrays.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto> global::Lanmerio.Common.Reviews.IReviewsMneniyaApi.AddReview(string clientId, string sku, global::Lanmerio.Common.Reviews.AddReviewRequestDto body, global::System.Threading.CancellationToken token)
            {
                object[] arguments = new object[] { clientId, sku, body, token };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Reviews.AddReviewResponseDto>)requestBuilder.BuildRestResultFuncForMethod("AddReview", new global::System.Type[] { typeof(string), typeof(string), typeof(global::Lanmerio.Common.Reviews.AddReviewRequestDto), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonStreamsIStreamApi
            : global::Lanmerio.Common.Streams.IStreamApi
        {
            /// <summary>
            /// Same role as in the other classes: the client every request from this instance goes
            /// through.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// No call happens here; the builder is consulted only when GetStreams runs.
            /// </summary>
            public LanmerioCommonStreamsIStreamApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Streams.StreamsDtos.StreamBlockDto> GetStreams(string applicationId, global::System.Threading.CancellationToken cancellationToken)
            {
                // Two elements, applicationId at index 0 and the cancellation token at index 1,
                // matching the Type array on the next line.
                object[] arguments = new object[] { applicationId, cancellationToken };
                // Resolves the request function by the name GetStreams and two parameter types,
                // then casts its result to a Task of StreamBlockDto.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Streams.StreamsDtos.StreamBlockDto>)requestBuilder.BuildRestResultFuncForMethod("GetStreams", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Identical to the public GetStreams; keep both bodies in step.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Streams.StreamsDtos.StreamBlockDto> global::Lanmerio.Common.Streams.IStreamApi.GetStreams(string applicationId, global::System.Threading.CancellationToken cancellationToken)
            {
                object[] arguments = new object[] { applicationId, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.Streams.StreamsDtos.StreamBlockDto>)requestBuilder.BuildRestResultFuncForMethod("GetStreams", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonSupportChatIBeesenderFileServiseAPI
            : global::Lanmerio.Common.SupportChat.IBeesenderFileServiseAPI
        {
            public global::System.Net.Http.HttpClient Client { get; }
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores the pair without checks, like the other constructors in this file.
            /// </summary>
            public LanmerioCommonSupportChatIBeesenderFileServiseAPI(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// The StreamPart is passed through as element 2 without being opened, read or disposed
            /// here; what happens to the stream is left to the builder's function and to the
            /// caller.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.UploadFileResponseDTO> SendFileAsync(string name, string fileName, global::Refit.StreamPart file, global::System.Threading.CancellationToken cancellationToken)
            {
                object[] arguments = new object[] { name, fileName, file, cancellationToken };
                // The Type array lists Refit.StreamPart, so changing the interface to a different
                // upload type requires updating this array and the one in the explicit copy.
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.UploadFileResponseDTO>)requestBuilder.BuildRestResultFuncForMethod("SendFileAsync", new global::System.Type[] { typeof(string), typeof(string), typeof(global::Refit.StreamPart), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Explicit interface version of SendFileAsync with the same argument order: name,
            /// fileName, file, cancellationToken.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.UploadFileResponseDTO> global::Lanmerio.Common.SupportChat.IBeesenderFileServiseAPI.SendFileAsync(string name, string fileName, global::Refit.StreamPart file, global::System.Threading.CancellationToken cancellationToken)
            {
                object[] arguments = new object[] { name, fileName, file, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.UploadFileResponseDTO>)requestBuilder.BuildRestResultFuncForMethod("SendFileAsync", new global::System.Type[] { typeof(string), typeof(string), typeof(global::Refit.StreamPart), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonSupportChatISupportChatAPI
            : global::Lanmerio.Common.SupportChat.ISupportChatAPI
        {
            public global::System.Net.Http.HttpClient Client { get; }
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// One builder and client serve both methods of this class.
            /// </summary>
            public LanmerioCommonSupportChatISupportChatAPI(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.MessageCountResponseDTO> GetMessageCount(string cmdId, string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                // cmdId is at index 0, token80 at 1 and the cancellation token at 2; swapping the
                // two strings would not fail type checks but would send each value in the other's
                // place.
                object[] arguments = new object[] { cmdId, token80, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.MessageCountResponseDTO>)requestBuilder.BuildRestResultFuncForMethod("GetMessageCount", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// The result type is object, so callers receive no typed DTO and must inspect whatever
            /// the builder's function produced at runtime.
            /// </summary>
            public global::System.Threading.Tasks.Task<object> TestReceiveMessage(global::Lanmerio.Common.SupportChat.DTO.WSDataDTO message, string auth, global::System.Threading.CancellationToken cancellationToken)
            {
                object[] arguments = new object[] { message, auth, cancellationToken };
                // Looked up by name and the types WSDataDTO, string and CancellationToken; the
                // cast to Task of object succeeds only for a task whose result type is exactly
                // object.
                return ((global::System.Threading.Tasks.Task<object>)requestBuilder.BuildRestResultFuncForMethod("TestReceiveMessage", new global::System.Type[] { typeof(global::Lanmerio.Common.SupportChat.DTO.WSDataDTO), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Explicit counterpart of GetMessageCount; must stay identical to the public one.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.MessageCountResponseDTO> global::Lanmerio.Common.SupportChat.ISupportChatAPI.GetMessageCount(string cmdId, string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                object[] arguments = new object[] { cmdId, token80, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::Lanmerio.Common.SupportChat.DTO.MessageCountResponseDTO>)requestBuilder.BuildRestResultFuncForMethod("GetMessageCount", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Explicit counterpart of TestReceiveMessage; must stay identical to the public one.
            /// </summary>
            global::System.Threading.Tasks.Task<object> global::Lanmerio.Common.SupportChat.ISupportChatAPI.TestReceiveMessage(global::Lanmerio.Common.SupportChat.DTO.WSDataDTO message, string auth, global::System.Threading.CancellationToken cancellationToken)
            {
                object[] arguments = new object[] { message, auth, cancellationToken };
                return ((global::System.Threading.Tasks.Task<object>)requestBuilder.BuildRestResultFuncForMethod("TestReceiveMessage", new global::System.Type[] { typeof(global::Lanmerio.Common.SupportChat.DTO.WSDataDTO), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.ObfuscationAttribute(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonTooltipsITooltipsApi
            : global::Lanmerio.Common.Tooltips.ITooltipsApi
        {
            public global::System.Net.Http.HttpClient Client { get; }
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores the client and builder used by the single Tooltips method.
            /// </summary>
            public LanmerioCommonTooltipsITooltipsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Returns a Task of a List of TooltipDto; the list comes from the builder's function,
            /// and this method neither copies nor filters it.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Tooltips.TooltipDto>> Tooltips(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                // token at index 0 and the cancellation token at index 1, matching the Type array
                // below.
                object[] arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Tooltips.TooltipDto>>)requestBuilder.BuildRestResultFuncForMethod("Tooltips", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Explicit interface version of Tooltips; any change here must also be made to the
            /// public method above.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Tooltips.TooltipDto>> global::Lanmerio.Common.Tooltips.ITooltipsApi.Tooltips(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                object[] arguments = new object[] { token, cancellationToken };
                return ((global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.Tooltips.TooltipDto>>)requestBuilder.BuildRestResultFuncForMethod("Tooltips", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments));
            }
        }
    }
}
namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Holds single shared instances of common collection notification arguments, so code raising
    /// these events can reuse one object instead of allocating a new one per event.
    /// </summary>
    internal static class EventArgsCache
    {
        /// <summary>
        /// Argument for a change to the Count property, raised when items are added or removed.
        /// </summary>
        internal static readonly global::System.ComponentModel.PropertyChangedEventArgs CountPropertyChanged = new global::System.ComponentModel.PropertyChangedEventArgs("Count");
        /// <summary>
        /// Uses the name Item[], which data-binding listeners treat as a change to the indexer,
        /// meaning any element may have changed.
        /// </summary>
        internal static readonly global::System.ComponentModel.PropertyChangedEventArgs IndexerPropertyChanged = new global::System.ComponentModel.PropertyChangedEventArgs("Item[]");
        /// <summary>
        /// A Reset notification carries no item or index data, which is why one instance can be
        /// shared by every listener and every collection that uses it.
        /// </summary>
        internal static readonly global::System.Collections.Specialized.NotifyCollectionChangedEventArgs ResetCollectionChanged = new global::System.Collections.Specialized.NotifyCollectionChangedEventArgs(global::System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
    }
}
#pragma warning restore
#nullable restore
