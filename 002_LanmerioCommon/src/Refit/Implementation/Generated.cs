/*
 * Adapts ten HTTP API interfaces to Refit by giving each one a nested class that forwards every
 * call to a shared request-building step. Each class holds the HttpClient and IRequestBuilder
 * passed to its constructor and keeps no other state, so an instance carries nothing from one call
 * to the next. Every method takes the same path: it packs its parameters into an object array in
 * declaration order, asks the builder for a delegate matched by method name and parameter types,
 * invokes that delegate with the stored client, and casts the returned object to the interface's
 * Task type. Each interface method is written twice, once public and once as an explicit
 * implementation, with identical bodies that must be kept in step.
 */
namespace Refit.Implementation
{
    #nullable enable
    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static partial class GeneratedLanmerio_Common
    {
        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAddressesIAddressSuggestionsApi
            : global::Lanmerio.Common.Addresses.IAddressSuggestionsApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// The builder is the only collaborator that knows how a method becomes an HTTP
            /// request; this class holds no routes, headers or serializers, so the request shape is
            /// changed on the interface Refit reads, not here.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAddressesIAddressSuggestionsApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                // Set once and never reassigned, so every call from this instance goes through the
                // same HttpClient; there is no null check, and nothing in the class disposes the
                // client, leaving its lifetime with whoever created it.
                Client = client;
                // Stored without a null check, so a null builder is not caught here; the
                // NullReferenceException appears on the first API call instead, when
                // BuildRestResultFuncForMethod is invoked on it.
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse> Suggest(global::Lanmerio.Common.Addresses.DTO.SuggestRequest @request, global::System.Threading.CancellationToken @cancellationToken)
            {
                // The delegate reads this array by position, so its order must match the parameter
                // order of the method it was built for; the CancellationToken is a struct and is
                // boxed into its slot.
                var arguments = new object?[] { @request, @cancellationToken };
                // The name alone cannot tell overloads apart, so the Type array completes the
                // lookup key; a new array is allocated on every call, and the lookup runs on every
                // call too.
                var func = requestBuilder.BuildRestResultFuncForMethod("Suggest", new global::System.Type[] { typeof(global::Lanmerio.Common.Addresses.DTO.SuggestRequest), typeof(global::System.Threading.CancellationToken) });
                // The delegate is typed to return object, so this cast restores the interface's
                // return type; a task of any other type throws InvalidCastException here, and the
                // null-forgiving operator only silences the compiler warning, adding no runtime
                // check.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse> Geolocate(float @lat, float @lon, int @maxSuggestions, int @searchRadiusMeters, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Floats and ints are boxed into object slots; for example, Geolocate(55.75f,
                // 37.62f, 10, 500, ct) yields the five-slot array {55.75f, 37.62f, 10, 500, ct},
                // indexed 0 to 4 in parameter order.
                var arguments = new object?[] { @lat, @lon, @maxSuggestions, @searchRadiusMeters, @cancellationToken };
                // The types float, float, int, int, CancellationToken must mirror the interface
                // signature exactly; if a parameter such as the radius changed to double, this
                // list would need the same change or the method would no longer be found.
                var func = requestBuilder.BuildRestResultFuncForMethod("Geolocate", new global::System.Type[] { typeof(float), typeof(float), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) });
                // Nothing is awaited here, so the caller observes completion and failure of the
                // HTTP call only when awaiting the task handed back.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse> global::Lanmerio.Common.Addresses.IAddressSuggestionsApi.Suggest(global::Lanmerio.Common.Addresses.DTO.SuggestRequest @request, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Calls made through an IAddressSuggestionsApi reference reach this explicit
                // implementation rather than the public Suggest, because C# prefers an explicit
                // implementation for interface dispatch; the two bodies must stay identical or
                // behaviour will depend on the reference type.
                var arguments = new object?[] { @request, @cancellationToken };
                // The string literal must match the interface method name exactly; renaming
                // Suggest on the interface without updating this literal breaks the lookup even
                // though the code still compiles.
                var func = requestBuilder.BuildRestResultFuncForMethod("Suggest", new global::System.Type[] { typeof(global::Lanmerio.Common.Addresses.DTO.SuggestRequest), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse> global::Lanmerio.Common.Addresses.IAddressSuggestionsApi.Geolocate(float @lat, float @lon, int @maxSuggestions, int @searchRadiusMeters, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Calls made through the interface arrive here, so this copy is the one used by
                // code that holds the API as IAddressSuggestionsApi.
                var arguments = new object?[] { @lat, @lon, @maxSuggestions, @searchRadiusMeters, @cancellationToken };
                // This lookup key must match the one in the public Geolocate, both the name and
                // all five types in the same order.
                var func = requestBuilder.BuildRestResultFuncForMethod("Geolocate", new global::System.Type[] { typeof(float), typeof(float), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Addresses.DTO.SuggestResponse>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAdminToolIAdminToolApi
            : global::Lanmerio.Common.AdminTool.IAdminToolApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Like the other classes here, this instance keeps only this builder and the client,
            /// with no caching of results between calls.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAdminToolIAdminToolApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                // The client passed here is used for every request made through this class,
                // including both AppConfig and Initialize.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InitializationDto> Initialize(global::Lanmerio.Common.AdminTool.DTO.UdidPayload @udid, string @storeId, string @regionFiasId, string @userAgent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // None of the four reference arguments is checked; a null udid or string is placed
                // in its slot as is, and how it is treated is left to the delegate.
                var arguments = new object?[] { @udid, @storeId, @regionFiasId, @userAgent, @cancellationToken };
                // The UdidPayload type comes first, followed by three string entries, and the
                // order must match the argument array position by position.
                var func = requestBuilder.BuildRestResultFuncForMethod("Initialize", new global::System.Type[] { typeof(global::Lanmerio.Common.AdminTool.DTO.UdidPayload), typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                // The cast target InitializationDto must match the interface's declared return
                // type; if either one changes without the other, this line fails at run time
                // rather than at compile time.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InitializationDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.AppConfigDto> AppConfig(string @token, string @userAgent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Token and userAgent are both strings, so swapping them at a call site still
                // compiles yet sends each value in the other's place, because the slots are bound
                // purely by position.
                var arguments = new object?[] { @token, @userAgent, @cancellationToken };
                // Two string types followed by CancellationToken form the key for AppConfig; there
                // is no other method on this interface with which it could be confused.
                var func = requestBuilder.BuildRestResultFuncForMethod("AppConfig", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.AppConfigDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InitializationDto> global::Lanmerio.Common.AdminTool.IAdminToolApi.Initialize(global::Lanmerio.Common.AdminTool.DTO.UdidPayload @udid, string @storeId, string @regionFiasId, string @userAgent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Interface dispatch lands here, so any change made to the public Initialize must
                // be copied into this body as well.
                var arguments = new object?[] { @udid, @storeId, @regionFiasId, @userAgent, @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("Initialize", new global::System.Type[] { typeof(global::Lanmerio.Common.AdminTool.DTO.UdidPayload), typeof(string), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InitializationDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.AppConfigDto> global::Lanmerio.Common.AdminTool.IAdminToolApi.AppConfig(string @token, string @userAgent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // The same three-slot layout as the public AppConfig: token at index 0, userAgent
                // at 1, cancellation token at 2.
                var arguments = new object?[] { @token, @userAgent, @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("AppConfig", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.AppConfigDto>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAdminToolIAuthApi
            : global::Lanmerio.Common.AdminTool.IAuthApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// The builder is shared by the only method on this interface, Udid, and is never
            /// replaced after construction.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAdminToolIAuthApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.UdidDto> Udid(global::Lanmerio.Common.AdminTool.DTO.UdidPayload @udid, global::System.Threading.CancellationToken @cancellationToken)
            {
                // A two-slot array holding the payload at index 0 and the cancellation token at
                // index 1.
                var arguments = new object?[] { @udid, @cancellationToken };
                // The key pairs the name Udid with the UdidPayload and CancellationToken types.
                var func = requestBuilder.BuildRestResultFuncForMethod("Udid", new global::System.Type[] { typeof(global::Lanmerio.Common.AdminTool.DTO.UdidPayload), typeof(global::System.Threading.CancellationToken) });
                // The result is cast to Task of UdidDto, the interface's declared return type.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.UdidDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.UdidDto> global::Lanmerio.Common.AdminTool.IAuthApi.Udid(global::Lanmerio.Common.AdminTool.DTO.UdidPayload @udid, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Explicit-implementation copy reached through IAuthApi references; it is kept
                // identical to the public Udid above.
                var arguments = new object?[] { @udid, @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("Udid", new global::System.Type[] { typeof(global::Lanmerio.Common.AdminTool.DTO.UdidPayload), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.UdidDto>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAdminToolIPromotionsApi
            : global::Lanmerio.Common.AdminTool.IPromotionsApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Both promotion methods of this class use this single builder reference.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAdminToolIPromotionsApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.PromotionDto>> Promotions(string @token, string? @fiasId, string @storeId, global::System.Collections.Generic.IEnumerable<string?> @segmentCodes, string? @userAgent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // The signature allows null for fiasId and userAgent, so those slots may hold
                // null; segmentCodes is stored as the sequence itself and is not enumerated here,
                // so a lazy sequence is evaluated only if and when the delegate reads it.
                var arguments = new object?[] { @token, @fiasId, @storeId, @segmentCodes, @userAgent, @cancellationToken };
                // Nullable reference annotations are not part of the runtime type, so string? is
                // keyed as typeof(string) and IEnumerable<string?> as IEnumerable<string>; the
                // lookup sees the same types whether or not the annotations are present.
                var func = requestBuilder.BuildRestResultFuncForMethod("Promotions", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(global::System.Collections.Generic.IEnumerable<string>), typeof(string), typeof(global::System.Threading.CancellationToken) });
                // The result is cast to a Task of List of PromotionDto, so the caller receives a
                // concrete List rather than an interface collection.
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.PromotionDto>>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.ExtraPromotionDto>> ExtraPromotions(string @token, string @fiasId, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Unlike Promotions, this method declares fiasId as non-nullable, though nothing
                // here enforces that; the three slots are token, fiasId and the cancellation
                // token.
                var arguments = new object?[] { @token, @fiasId, @cancellationToken };
                // The key is two strings followed by CancellationToken, the same shape as
                // AppConfig on another class, which causes no clash because each lookup goes
                // through this class's own builder field.
                var func = requestBuilder.BuildRestResultFuncForMethod("ExtraPromotions", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.ExtraPromotionDto>>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.PromotionDto>> global::Lanmerio.Common.AdminTool.IPromotionsApi.Promotions(string @token, string? @fiasId, string @storeId, global::System.Collections.Generic.IEnumerable<string?> @segmentCodes, string? @userAgent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // This explicit copy carries the same nullable annotations as the public
                // Promotions, and its six slots must stay in the same order.
                var arguments = new object?[] { @token, @fiasId, @storeId, @segmentCodes, @userAgent, @cancellationToken };
                // The Type list repeats the public version's list exactly; a mismatch between the
                // two would make interface calls and direct calls look up different methods.
                var func = requestBuilder.BuildRestResultFuncForMethod("Promotions", new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(global::System.Collections.Generic.IEnumerable<string>), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.PromotionDto>>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.ExtraPromotionDto>> global::Lanmerio.Common.AdminTool.IPromotionsApi.ExtraPromotions(string @token, string @fiasId, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Interface dispatch for ExtraPromotions arrives here with the same three
                // arguments.
                var arguments = new object?[] { @token, @fiasId, @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("ExtraPromotions", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.DTO.ExtraPromotionDto>>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAdminToolIStampsApi
            : global::Lanmerio.Common.AdminTool.IStampsApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// This builder serves two parameterless-apart-from-cancellation methods,
            /// SectionVisible and GetInformers.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAdminToolIStampsApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.SectionVisibleDto> SectionVisible(global::System.Threading.CancellationToken @cancellationToken)
            {
                // Only the cancellation token is forwarded, so the array has a single slot; every
                // other part of the request has to come from what Refit reads on the interface
                // method.
                var arguments = new object?[] { @cancellationToken };
                // A one-element Type array is still required here; an empty array would describe a
                // method with no parameters at all and would not match this one.
                var func = requestBuilder.BuildRestResultFuncForMethod("SectionVisible", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.SectionVisibleDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InformersDto> GetInformers(global::System.Threading.CancellationToken @cancellationToken)
            {
                // This method has the same single-slot layout as SectionVisible; the two are
                // distinguished only by the name literal on the next line.
                var arguments = new object?[] { @cancellationToken };
                // Because SectionVisible and GetInformers share the identical Type array, a typo
                // in this name string could silently resolve to the wrong endpoint if it happened
                // to match the other method.
                var func = requestBuilder.BuildRestResultFuncForMethod("GetInformers", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InformersDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.SectionVisibleDto> global::Lanmerio.Common.AdminTool.IStampsApi.SectionVisible(global::System.Threading.CancellationToken @cancellationToken)
            {
                // Explicit copy of SectionVisible, used by callers that hold an IStampsApi
                // reference.
                var arguments = new object?[] { @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("SectionVisible", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.SectionVisibleDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InformersDto> global::Lanmerio.Common.AdminTool.IStampsApi.GetInformers(global::System.Threading.CancellationToken @cancellationToken)
            {
                // Explicit copy of GetInformers; its name literal must stay "GetInformers",
                // matching the public version.
                var arguments = new object?[] { @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("GetInformers", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.AdminTool.DTO.InformersDto>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAdminToolOnboardingsInfrastructureIOnboardingsAPI
            : global::Lanmerio.Common.AdminTool.Onboardings.Infrastructure.IOnboardingsAPI
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// The only method served by this builder is Onboardings.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAdminToolOnboardingsInfrastructureIOnboardingsAPI(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.Onboardings.DTO.OnboardingDTO>> Onboardings(string @token, string? @merchantId, global::System.Collections.Generic.IEnumerable<string> @segmentCodes, string @userAgent, global::System.Threading.CancellationToken @ct)
            {
                // The cancellation parameter is named ct here rather than cancellationToken; it
                // still occupies the last slot, which is what the delegate relies on, not the
                // parameter's name.
                var arguments = new object?[] { @token, @merchantId, @segmentCodes, @userAgent, @ct };
                // segmentCodes is keyed as IEnumerable<string>, the declared type, regardless of
                // whether the caller passes a list, an array or a query.
                var func = requestBuilder.BuildRestResultFuncForMethod("Onboardings", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Collections.Generic.IEnumerable<string>), typeof(string), typeof(global::System.Threading.CancellationToken) });
                // A Task of List of OnboardingDTO is expected back; the DTO suffix casing here
                // must match the type's declaration exactly.
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.Onboardings.DTO.OnboardingDTO>>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.Onboardings.DTO.OnboardingDTO>> global::Lanmerio.Common.AdminTool.Onboardings.Infrastructure.IOnboardingsAPI.Onboardings(string @token, string? @merchantId, global::System.Collections.Generic.IEnumerable<string> @segmentCodes, string @userAgent, global::System.Threading.CancellationToken @ct)
            {
                // Interface calls reach this body; merchantId may be null, as the signature
                // allows, and is forwarded unchanged.
                var arguments = new object?[] { @token, @merchantId, @segmentCodes, @userAgent, @ct };
                var func = requestBuilder.BuildRestResultFuncForMethod("Onboardings", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Collections.Generic.IEnumerable<string>), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Lanmerio.Common.AdminTool.Onboardings.DTO.OnboardingDTO>>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAnalyticsDigeneticaIDigeneticaApi
            : global::Lanmerio.Common.Analytics.Digenetica.IDigeneticaApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// This builder is used by TrackEvent, the only method on this interface.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAnalyticsDigeneticaIDigeneticaApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<object> TrackEvent(string @eventJson, string @contentType)
            {
                // There is no CancellationToken parameter, so once the call starts it cannot be
                // cancelled through this method; the content type travels as an ordinary string
                // argument in slot 1.
                var arguments = new object?[] { @eventJson, @contentType };
                // A two-string key; the same method name appears on another class here with a
                // different Type list, so copying this line into that class would not find the
                // right method.
                var func = requestBuilder.BuildRestResultFuncForMethod("TrackEvent", new global::System.Type[] { typeof(string), typeof(string) });
                // The response is typed as plain object, so the caller gets no typed DTO back,
                // only whatever the delegate produces for an object result.
                return (global::System.Threading.Tasks.Task<object>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<object> global::Lanmerio.Common.Analytics.Digenetica.IDigeneticaApi.TrackEvent(string @eventJson, string @contentType)
            {
                // Explicit copy reached through the interface; it likewise has no cancellation
                // slot.
                var arguments = new object?[] { @eventJson, @contentType };
                var func = requestBuilder.BuildRestResultFuncForMethod("TrackEvent", new global::System.Type[] { typeof(string), typeof(string) });
                return (global::System.Threading.Tasks.Task<object>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAnalyticsDigeneticaILoymaxApi
            : global::Lanmerio.Common.Analytics.Digenetica.ILoymaxApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// One builder serves all three methods of this interface: Token, Contacts and
            /// CommunicationEvents.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAnalyticsDigeneticaILoymaxApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Analytics.Loymax.DTO.Response.LoymaxTokenResponseDto> Token(global::Lanmerio.Common.Analytics.Loymax.DTO.Request.LoymaxTokenRequestDto @loymaxTokenRequestDto)
            {
                // A single-slot array holding the token request DTO; there is no cancellation
                // slot.
                var arguments = new object?[] { @loymaxTokenRequestDto };
                // The key is the name Token plus the request DTO type, and the argument in slot 0
                // must be of that type.
                var func = requestBuilder.BuildRestResultFuncForMethod("Token", new global::System.Type[] { typeof(global::Lanmerio.Common.Analytics.Loymax.DTO.Request.LoymaxTokenRequestDto) });
                // The result is cast to the response DTO type declared on the interface for Token.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Analytics.Loymax.DTO.Response.LoymaxTokenResponseDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<object> Contacts(object @requestBody, string @token)
            {
                // The body is typed object, so the key uses typeof(object), the declared parameter
                // type, no matter what runtime type the caller passes as the body.
                var arguments = new object?[] { @requestBody, @token };
                // Contacts and CommunicationEvents share the key types object and string, so the
                // name literal is the only thing that selects between them.
                var func = requestBuilder.BuildRestResultFuncForMethod("Contacts", new global::System.Type[] { typeof(object), typeof(string) });
                return (global::System.Threading.Tasks.Task<object>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<object> CommunicationEvents(object @requestBody, string @token)
            {
                // This method has the same shape and slot order as Contacts: body at index 0,
                // token at index 1, and no cancellation token.
                var arguments = new object?[] { @requestBody, @token };
                // The name literal is what routes this call; it must read CommunicationEvents
                // exactly, since the Type array alone matches Contacts too.
                var func = requestBuilder.BuildRestResultFuncForMethod("CommunicationEvents", new global::System.Type[] { typeof(object), typeof(string) });
                return (global::System.Threading.Tasks.Task<object>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Analytics.Loymax.DTO.Response.LoymaxTokenResponseDto> global::Lanmerio.Common.Analytics.Digenetica.ILoymaxApi.Token(global::Lanmerio.Common.Analytics.Loymax.DTO.Request.LoymaxTokenRequestDto @loymaxTokenRequestDto)
            {
                // Explicit copy of Token for interface dispatch; its single slot must match the
                // public version.
                var arguments = new object?[] { @loymaxTokenRequestDto };
                var func = requestBuilder.BuildRestResultFuncForMethod("Token", new global::System.Type[] { typeof(global::Lanmerio.Common.Analytics.Loymax.DTO.Request.LoymaxTokenRequestDto) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Analytics.Loymax.DTO.Response.LoymaxTokenResponseDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<object> global::Lanmerio.Common.Analytics.Digenetica.ILoymaxApi.Contacts(object @requestBody, string @token)
            {
                // Explicit copy of Contacts; the body is still forwarded as the object the caller
                // passed.
                var arguments = new object?[] { @requestBody, @token };
                var func = requestBuilder.BuildRestResultFuncForMethod("Contacts", new global::System.Type[] { typeof(object), typeof(string) });
                return (global::System.Threading.Tasks.Task<object>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<object> global::Lanmerio.Common.Analytics.Digenetica.ILoymaxApi.CommunicationEvents(object @requestBody, string @token)
            {
                // Explicit copy of CommunicationEvents, kept identical to the public body above.
                var arguments = new object?[] { @requestBody, @token };
                var func = requestBuilder.BuildRestResultFuncForMethod("CommunicationEvents", new global::System.Type[] { typeof(object), typeof(string) });
                return (global::System.Threading.Tasks.Task<object>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonAnalyticsYandexAppMetricaIMetricaApi
            : global::Lanmerio.Common.Analytics.YandexAppMetrica.IMetricaApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// This builder serves the single TrackEvent method of this interface.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonAnalyticsYandexAppMetricaIMetricaApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<string> TrackEvent(string @postApiKey, string @csvContent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Three slots in order: the API key string, the CSV content string and the
                // cancellation token; the two strings are bound by position, so swapping them
                // would compile without error.
                var arguments = new object?[] { @postApiKey, @csvContent, @cancellationToken };
                // This TrackEvent is keyed on three types, so it is distinct from the two-string
                // TrackEvent in another class even though the names match.
                var func = requestBuilder.BuildRestResultFuncForMethod("TrackEvent", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                // The response is cast to Task of string, so the caller receives a string result
                // rather than a deserialized object.
                return (global::System.Threading.Tasks.Task<string>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<string> global::Lanmerio.Common.Analytics.YandexAppMetrica.IMetricaApi.TrackEvent(string @postApiKey, string @csvContent, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Explicit copy reached through the interface, with the same three-slot order.
                var arguments = new object?[] { @postApiKey, @csvContent, @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("TrackEvent", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<string>)func(Client, arguments)!;
            }
        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Lanmerio.CommonRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class LanmerioCommonCashbackICashbackApi
            : global::Lanmerio.Common.Cashback.ICashbackApi
        {
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// This builder serves GetBalanceAsync, the only method on this interface.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonCashbackICashbackApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                // Whichever HttpClient is passed here is the one used for every balance request
                // made by this instance.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.DTO.CashbackBalanceDto> GetBalanceAsync(global::Lanmerio.Common.Cashback.DTO.BodyDto @body, global::System.Threading.CancellationToken @cancellationToken)
            {
                // The body DTO occupies slot 0 and the cancellation token slot 1.
                var arguments = new object?[] { @body, @cancellationToken };
                // The literal includes the Async suffix because it must equal the interface
                // method's name exactly; dropping the suffix would stop the method from being
                // found.
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBalanceAsync", new global::System.Type[] { typeof(global::Lanmerio.Common.Cashback.DTO.BodyDto), typeof(global::System.Threading.CancellationToken) });
                // The task is returned as produced, cast to the balance DTO type, without
                // awaiting.
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.DTO.CashbackBalanceDto>)func(Client, arguments)!;
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.DTO.CashbackBalanceDto> global::Lanmerio.Common.Cashback.ICashbackApi.GetBalanceAsync(global::Lanmerio.Common.Cashback.DTO.BodyDto @body, global::System.Threading.CancellationToken @cancellationToken)
            {
                // Explicit copy reached through ICashbackApi references; it must stay identical to
                // the public GetBalanceAsync.
                var arguments = new object?[] { @body, @cancellationToken };
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBalanceAsync", new global::System.Type[] { typeof(global::Lanmerio.Common.Cashback.DTO.BodyDto), typeof(global::System.Threading.CancellationToken) });
                return (global::System.Threading.Tasks.Task<global::Lanmerio.Common.Cashback.DTO.CashbackBalanceDto>)func(Client, arguments)!;
            }
        }
    }
}
