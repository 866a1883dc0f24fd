/*
 * Implements five HTTP client interfaces, from the cashback transactions, cashback wallet, dynamic
 * feedback, e-commerce address and store namespaces, as private nested classes that turn each
 * interface call into a Refit request. Each class keeps only an HttpClient and an IRequestBuilder,
 * both supplied through its constructor. Every method copies its parameters into an object array
 * in declaration order. It then asks the request builder for the request function that matches the
 * method name and parameter type list, runs that function with the client and the array, and casts
 * the result to the interface's task type. Each interface method appears twice, once as an
 * explicit interface implementation and once as a public method, and the two build identical
 * requests.
 */
#pragma warning disable
namespace Refit.Implementation
{
    internal static partial class GeneratedLanmerio_Common
    {
        /// <summary>
        /// These attributes leave the class out of code coverage, make the debugger step over it by
        /// default and hide it from editor completion lists. None of them changes which request is
        /// built or how it is sent.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonCashbackTransactionsServicesITransactionsApi : global::Lanmerio.Common.Cashback.Transactions.Services.ITransactionsApi
        {
            /// <summary>
            /// Turns an interface method, found by name and parameter types, into a function that
            /// sends the request. It is stored without a null check, so a null builder surfaces
            /// only at the first call, as a NullReferenceException.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// Every request from this instance goes through this HttpClient. No method here sets a
            /// base address, headers or handlers, so those come entirely from whoever constructs
            /// the object. The property is get-only, so the client cannot be replaced after
            /// construction.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Both dependencies are stored exactly as given. The class creates and disposes
            /// nothing, so the caller keeps ownership of the client's lifetime and any sharing of
            /// it.
            /// </summary>
            public LanmerioCommonCashbackTransactionsServicesITransactionsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }



            /// <summary>
            /// Explicit implementation, reached when the object is used through the interface type.
            /// The lookup key is the string name together with the Type array. Any rename, reorder
            /// or type change of a parameter on the interface needs the same change in both parts
            /// of the key, or the builder will not find the method.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionsResponseDto> global::Lanmerio.Common.Cashback.Transactions.Services.ITransactionsApi.GetTransactionsAsync(string token80, string muid, string date_from, string date_till, string filters, global::System.Threading.CancellationToken cancellationToken)
            {
                // Values must sit in the same order as the interface parameters because the
                // builder pairs them by position. All five leading values are strings, so swapping
                // date_from and date_till here would still compile and would send the dates in
                // swapped roles. The CancellationToken goes last and is boxed like any struct.
                var arguments = new object[] { token80, muid, date_from, date_till, filters, cancellationToken };
                // BuildRestResultFuncForMethod returns a delegate that takes the client and the
                // argument array, and the delegate is invoked at once. Its object result is cast
                // to the typed task. A result of any other type throws InvalidCastException here,
                // synchronously, instead of surfacing through the returned task.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionsResponseDto>)requestBuilder.BuildRestResultFuncForMethod("GetTransactionsAsync", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The key begins with typeof(long) because transactionId is a long. Changing the
            /// interface to int or long? means changing this Type array and the one in the public
            /// counterpart together.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionDetailsDto> global::Lanmerio.Common.Cashback.Transactions.Services.ITransactionsApi.GetTransactionDetailsAsync(long transactionId, string token80, string muid, global::System.Threading.CancellationToken cancellationToken)
            {
                // transactionId is boxed into the array, for example 12345L becomes a boxed long,
                // so the builder receives it as an object whose runtime type matches the first
                // entry of the key.
                var arguments = new object[] { transactionId, token80, muid, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionDetailsDto>)requestBuilder.BuildRestResultFuncForMethod("GetTransactionDetailsAsync", new global::System.Type[] { typeof(long), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public counterpart, reached when code holds the concrete class rather than the
            /// interface. It repeats the explicit implementation's array and key. An edit to one
            /// must be mirrored in the other, otherwise the two entry points send different
            /// requests.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionsResponseDto> GetTransactionsAsync(string token80, string muid, string date_from, string date_till, string filters, global::System.Threading.CancellationToken cancellationToken)
            {
                // Strings pass into the array without checks, so a null filters value arrives at
                // the builder as a null element, and the request is left to handle it.
                var arguments = new object[] { token80, muid, date_from, date_till, filters, cancellationToken };
                // The key matches the explicit version's key exactly, so both entry points resolve
                // to the same single interface declaration.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionsResponseDto>)requestBuilder.BuildRestResultFuncForMethod("GetTransactionsAsync", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Same parameter order as the explicit version: the long id first, then the two
            /// strings, then the token. Reordering only this copy would make its array disagree
            /// with the key.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionDetailsDto> GetTransactionDetailsAsync(long transactionId, string token80, string muid, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { transactionId, token80, muid, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Transactions.Dto.TransactionDetailsDto>)requestBuilder.BuildRestResultFuncForMethod("GetTransactionDetailsAsync", new global::System.Type[] { typeof(long), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }

        /// <summary>
        /// Same attribute set as the transactions class, with the same effect on coverage,
        /// debugging and editor listings only.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonCashbackWalletIWalletApi : global::Lanmerio.Common.Cashback.Wallet.IWalletApi
        {
            /// <summary>
            /// Each of the five classes holds its own builder reference. Nothing is shared among
            /// them except instances the caller chooses to pass to more than one constructor.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// The client is exposed publicly, so callers can inspect settings such as its base
            /// address after construction, but they cannot replace it.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores its arguments only. No request is built until a method is called, so a
            /// misconfigured client shows up at the first call.
            /// </summary>
            public LanmerioCommonCashbackWalletIWalletApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }



            /// <summary>
            /// The key holds a single string and the token. The builder tells the several wallet
            /// methods apart by the name string, because some of them share identical parameter
            /// types.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO> global::Lanmerio.Common.Cashback.Wallet.IWalletApi.CashbackQrPassAndroid(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO>)requestBuilder.BuildRestResultFuncForMethod("CashbackQrPassAndroid", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The result type is the raw HttpResponseMessage. No DTO is deserialized for this
            /// call, and the caller reads the status and content directly.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Cashback.Wallet.IWalletApi.CashbackQrPassiOS(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>)requestBuilder.BuildRestResultFuncForMethod("CashbackQrPassiOS", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Takes two strings, token and deviceId, so their order in the array is the only thing
            /// that keeps them in their intended roles. A swap here would compile and send the
            /// values reversed.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassCheckAndroidDTO> global::Lanmerio.Common.Cashback.Wallet.IWalletApi.LoyaltyQrPassCheckAndroid(string token, string deviceId, global::System.Threading.CancellationToken cancellationToken)
            {
                // token comes first and deviceId second, matching both the interface parameter
                // order and the Type array.
                var arguments = new object[] { token, deviceId, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassCheckAndroidDTO>)requestBuilder.BuildRestResultFuncForMethod("LoyaltyQrPassCheckAndroid", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The parameter types are identical to LoyaltyQrPassCheckAndroid, so only the name
            /// string separates the two lookups. A copy-paste mistake in the name would silently
            /// resolve to the other endpoint's request.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO> global::Lanmerio.Common.Cashback.Wallet.IWalletApi.LoyaltyQrPassAndroid(string token, string deviceId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, deviceId, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO>)requestBuilder.BuildRestResultFuncForMethod("LoyaltyQrPassAndroid", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Mirrors CashbackQrPassiOS in shape, returning the unparsed response, but it resolves
            /// a different interface method by name.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Lanmerio.Common.Cashback.Wallet.IWalletApi.LoyaltyQrPassiOS(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>)requestBuilder.BuildRestResultFuncForMethod("LoyaltyQrPassiOS", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of the explicit CashbackQrPassAndroid. It builds the same array and key,
            /// so the two ways of calling it send the same request.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO> CashbackQrPassAndroid(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO>)requestBuilder.BuildRestResultFuncForMethod("CashbackQrPassAndroid", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy returning the raw response. As with the explicit version, the caller is
            /// the one that reads the response body.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> CashbackQrPassiOS(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>)requestBuilder.BuildRestResultFuncForMethod("CashbackQrPassiOS", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy. Keep the token-then-deviceId order here identical to the explicit
            /// version, because nothing checks that the two agree.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassCheckAndroidDTO> LoyaltyQrPassCheckAndroid(string token, string deviceId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, deviceId, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassCheckAndroidDTO>)requestBuilder.BuildRestResultFuncForMethod("LoyaltyQrPassCheckAndroid", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy, separated from LoyaltyQrPassCheckAndroid only by the name passed to the
            /// builder.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO> LoyaltyQrPassAndroid(string token, string deviceId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, deviceId, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.Wallet.DTO.PassAndroidDTO>)requestBuilder.BuildRestResultFuncForMethod("LoyaltyQrPassAndroid", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of the iOS loyalty call. It uses the same two-element array and key as
            /// the explicit implementation.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> LoyaltyQrPassiOS(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>)requestBuilder.BuildRestResultFuncForMethod("LoyaltyQrPassiOS", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }

        /// <summary>
        /// Same attribute set as the other nested classes. Only coverage, debugging and editor
        /// visibility are affected.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonDynamicFeedbackIDynamicFeedbackApi : global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi
        {
            /// <summary>
            /// The builder resolves seven different interface methods for this class, each
            /// identified by its name string and Type array.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores both dependencies without validation, like the other four constructors.
            /// </summary>
            public LanmerioCommonDynamicFeedbackIDynamicFeedbackApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }



            /// <summary>
            /// Takes no request data, yet the array still carries the CancellationToken, so the key
            /// holds exactly one type. An empty array here would not match the key.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCategoriesResponse> global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi.GetCategories(global::System.Threading.CancellationToken cancellationToken)
            {
                // Holds a single element. The builder still receives the token, so cancelling it
                // can stop the send.
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCategoriesResponse>)requestBuilder.BuildRestResultFuncForMethod("GetCategories", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The one string parameter, serviceCrmId, sits before the token in both the array and
            /// the key.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackFieldsResponse> global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi.GetFields(string serviceCrmId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { serviceCrmId, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackFieldsResponse>)requestBuilder.BuildRestResultFuncForMethod("GetFields", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Same one-token shape as GetCategories. The name string alone selects a different
            /// interface method and result type.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.IsFeedbackActiveDto> global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi.IsFeedbackActive(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.IsFeedbackActiveDto>)requestBuilder.BuildRestResultFuncForMethod("IsFeedbackActive", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The body is declared as object, so the key uses typeof(object) no matter what
            /// runtime type the caller passes. Changing the key to a concrete type would break the
            /// lookup.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackRespondResponse> global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi.Respond(object body, global::System.Threading.CancellationToken cancellationToken)
            {
                // body is placed in the array as-is, whatever its runtime type, and the request
                // builder decides how it is serialized.
                var arguments = new object[] { body, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackRespondResponse>)requestBuilder.BuildRestResultFuncForMethod("Respond", new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The key uses the declared IEnumerable&lt;StreamPart&gt; type, so a caller can pass a
            /// list or an array, but the Type array must keep the interface type. The result is a
            /// list, one entry type per upload response.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackUploadFilesResponse>> global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi.UploadFiles(global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart> streams, global::System.Threading.CancellationToken cancellationToken)
            {
                // The stream sequence is not enumerated or copied here. It reaches the builder as
                // the same object the caller passed.
                var arguments = new object[] { streams, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackUploadFilesResponse>>)requestBuilder.BuildRestResultFuncForMethod("UploadFiles", new global::System.Type[] { typeof(global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart>), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// One-token lookup, the same shape as GetCategories and IsFeedbackActive.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCitiesResponse> global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi.GetCities(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCitiesResponse>)requestBuilder.BuildRestResultFuncForMethod("GetCities", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The result type comes from the Dto namespace rather than Responses. The cast must
            /// name exactly the type the interface declares, or it throws.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.FeedbackChannelsResponse> global::Lanmerio.Common.DynamicFeedback.IDynamicFeedbackApi.GetChannels(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.FeedbackChannelsResponse>)requestBuilder.BuildRestResultFuncForMethod("GetChannels", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of GetCategories with the same single-element array and key.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCategoriesResponse> GetCategories(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCategoriesResponse>)requestBuilder.BuildRestResultFuncForMethod("GetCategories", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy. serviceCrmId and the token keep the same order as in the explicit
            /// version.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackFieldsResponse> GetFields(string serviceCrmId, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { serviceCrmId, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackFieldsResponse>)requestBuilder.BuildRestResultFuncForMethod("GetFields", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of IsFeedbackActive.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.IsFeedbackActiveDto> IsFeedbackActive(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.IsFeedbackActiveDto>)requestBuilder.BuildRestResultFuncForMethod("IsFeedbackActive", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy. It also uses typeof(object) in the key, so both entry points match the
            /// interface's object parameter.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackRespondResponse> Respond(object body, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { body, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackRespondResponse>)requestBuilder.BuildRestResultFuncForMethod("Respond", new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of UploadFiles. It passes the caller's sequence straight into the array,
            /// as the explicit version does.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackUploadFilesResponse>> UploadFiles(global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart> streams, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { streams, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackUploadFilesResponse>>)requestBuilder.BuildRestResultFuncForMethod("UploadFiles", new global::System.Type[] { typeof(global::System.Collections.Generic.IEnumerable<global::Refit.StreamPart>), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of GetCities.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCitiesResponse> GetCities(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Responses.FeedbackCitiesResponse>)requestBuilder.BuildRestResultFuncForMethod("GetCities", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of GetChannels, casting to the same Dto result type.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.FeedbackChannelsResponse> GetChannels(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.DynamicFeedback.Dto.FeedbackChannelsResponse>)requestBuilder.BuildRestResultFuncForMethod("GetChannels", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }

        /// <summary>
        /// Same attribute set as the other nested classes.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class LanmerioCommonEcomAddressIAddressApi : global::Lanmerio.Common.Ecom.Address.IAddressApi
        {
            /// <summary>
            /// This builder resolves the two address methods of this interface.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores the client and builder as given.
            /// </summary>
            public LanmerioCommonEcomAddressIAddressApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }



            /// <summary>
            /// The token80 string plus the cancellation token form the whole key.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.AddressesResponse> global::Lanmerio.Common.Ecom.Address.IAddressApi.Addresses(string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.AddressesResponse>)requestBuilder.BuildRestResultFuncForMethod("Addresses", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Takes a string and a request object. The key lists the concrete SetAddressRequest
            /// type, which must match the interface declaration exactly.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetAddressResponse> global::Lanmerio.Common.Ecom.Address.IAddressApi.UpdateAddress(string token80, global::Lanmerio.Common.Ecom.DTO.SetAddressRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                // token80, then the request object, then the token. This order must match the key,
                // because the builder pairs values with parameters by position.
                var arguments = new object[] { token80, request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetAddressResponse>)requestBuilder.BuildRestResultFuncForMethod("UpdateAddress", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Ecom.DTO.SetAddressRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of Addresses.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.AddressesResponse> Addresses(string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.AddressesResponse>)requestBuilder.BuildRestResultFuncForMethod("Addresses", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of UpdateAddress. It keeps the same three-element order as the explicit
            /// version.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetAddressResponse> UpdateAddress(string token80, global::Lanmerio.Common.Ecom.DTO.SetAddressRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetAddressResponse>)requestBuilder.BuildRestResultFuncForMethod("UpdateAddress", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Ecom.DTO.SetAddressRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private partial class LanmerioCommonEcomAddressIStoreApi : global::Lanmerio.Common.Ecom.Address.IStoreApi
        {
            /// <summary>
            /// Both this class and its enclosing class are declared partial, so C# lets their
            /// members be split across several declarations. This field is the builder for the
            /// store lookups, which include two methods that share one name.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// The client shared by all six store lookups on this instance.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores both dependencies as given, without checks.
            /// </summary>
            public LanmerioCommonEcomAddressIStoreApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }



            /// <summary>
            /// userAgent is an ordinary string argument here. Where it lands in the request depends
            /// on the interface's attributes, which the builder reads.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.RegionsResponse> global::Lanmerio.Common.Ecom.Address.IStoreApi.Regions(string userAgent, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { userAgent, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.RegionsResponse>)requestBuilder.BuildRestResultFuncForMethod("Regions", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// There are two Shops methods, so the name cannot pick one. The Type array {double?,
            /// double?, CancellationToken} is what selects this overload over the float one.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse> global::Lanmerio.Common.Ecom.Address.IStoreApi.Shops(global::System.Nullable<double> lat, global::System.Nullable<double> lon, global::System.Threading.CancellationToken cancellationToken)
            {
                // A null lat is boxed as a null array element rather than as a boxed Nullable. A
                // value such as 55.75 is boxed as a plain double, so the builder sees either null
                // or a double at each position.
                var arguments = new object[] { lat, lon, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse>)requestBuilder.BuildRestResultFuncForMethod("Shops", new global::System.Type[] { typeof(global::System.Nullable<double>), typeof(global::System.Nullable<double>), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The parameter types are the same as the nullable Shops overload, so only the name
            /// string routes this lookup to ShopsGeo.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse> global::Lanmerio.Common.Ecom.Address.IStoreApi.ShopsGeo(global::System.Nullable<double> lat, global::System.Nullable<double> lon, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { lat, lon, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse>)requestBuilder.BuildRestResultFuncForMethod("ShopsGeo", new global::System.Type[] { typeof(global::System.Nullable<double>), typeof(global::System.Nullable<double>), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// The float overload of Shops. Its key differs from the nullable-double overload only
            /// in the first two types, and that difference is what the builder matches on.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse> global::Lanmerio.Common.Ecom.Address.IStoreApi.Shops(float lat, float lon, global::System.Threading.CancellationToken cancellationToken)
            {
                // lat and lon are boxed as floats. A value such as 55.75f stays a float object,
                // and it never becomes null the way the nullable overload's values can.
                var arguments = new object[] { lat, lon, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse>)requestBuilder.BuildRestResultFuncForMethod("Shops", new global::System.Type[] { typeof(float), typeof(float), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Single-string lookup on token80, with the same shape as Addresses but on the store
            /// interface.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.CurrentShopResponse> global::Lanmerio.Common.Ecom.Address.IStoreApi.CurrentOrDefault(string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.CurrentShopResponse>)requestBuilder.BuildRestResultFuncForMethod("CurrentOrDefault", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Same shape as UpdateAddress, with the concrete SetShopRequest type in the key.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetShopResponse> global::Lanmerio.Common.Ecom.Address.IStoreApi.SetCurrentShop(string token80, global::Lanmerio.Common.Ecom.DTO.SetShopRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetShopResponse>)requestBuilder.BuildRestResultFuncForMethod("SetCurrentShop", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Ecom.DTO.SetShopRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of Regions.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.RegionsResponse> Regions(string userAgent, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { userAgent, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.RegionsResponse>)requestBuilder.BuildRestResultFuncForMethod("Regions", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public nullable-double Shops. A call like Shops(55.75, 37.6, ct) with double
            /// literals binds here at compile time, because double converts implicitly to double?
            /// but not to float.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse> Shops(global::System.Nullable<double> lat, global::System.Nullable<double> lon, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { lat, lon, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse>)requestBuilder.BuildRestResultFuncForMethod("Shops", new global::System.Type[] { typeof(global::System.Nullable<double>), typeof(global::System.Nullable<double>), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of ShopsGeo. Its key matches the nullable Shops key in types and differs
            /// only in name.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse> ShopsGeo(global::System.Nullable<double> lat, global::System.Nullable<double> lon, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { lat, lon, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse>)requestBuilder.BuildRestResultFuncForMethod("ShopsGeo", new global::System.Type[] { typeof(global::System.Nullable<double>), typeof(global::System.Nullable<double>), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public float Shops. It is chosen only when float arguments are passed, for example
            /// Shops(55.75f, 37.6f, ct), since double literals select the nullable overload
            /// instead.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse> Shops(float lat, float lon, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { lat, lon, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.ShopsResponse>)requestBuilder.BuildRestResultFuncForMethod("Shops", new global::System.Type[] { typeof(float), typeof(float), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of CurrentOrDefault.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.CurrentShopResponse> CurrentOrDefault(string token80, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.CurrentShopResponse>)requestBuilder.BuildRestResultFuncForMethod("CurrentOrDefault", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Public copy of SetCurrentShop. It builds the same three-element array and key as the
            /// explicit implementation.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetShopResponse> SetCurrentShop(string token80, global::Lanmerio.Common.Ecom.DTO.SetShopRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Ecom.DTO.SetShopResponse>)requestBuilder.BuildRestResultFuncForMethod("SetCurrentShop", new global::System.Type[] { typeof(string), typeof(global::Lanmerio.Common.Ecom.DTO.SetShopRequest), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
