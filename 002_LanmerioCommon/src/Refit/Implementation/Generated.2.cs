/*
 * Implements two HTTP client interfaces by turning each call into a request through an
 * IRequestBuilder. Every method packs its parameters into an object array in declaration order. It
 * then asks the builder for a request function keyed by the method name and the exact parameter
 * type list, invokes that function with the shared HttpClient and the array, and casts the
 * returned object to the interface's Task type. Each class reads a Client and a requestBuilder
 * member that all its methods share. Several operations appear twice, once as a public method and
 * once as an explicit interface implementation, and both reach the same builder key.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Dtos.Balance;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.CommonRefitInternalGenerated;

namespace Refit.Implementation
{
    internal static partial class GeneratedLanmerio_Common
    {
        private partial class LanmerioCommonLoyaltyProgramServicesILoyaltyProgramApi : global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi
        {
            /// <summary>
            /// Public counterpart of the explicit ILoyaltyProgramApi.SocialStatus below. It is
            /// reached only through a reference typed as this class, while calls through the
            /// interface go to the explicit version, and both look up the same "SocialStatus"
            /// entry.
            /// </summary>
            public Task<LoyaltyProgramSocialStatusResponseDto> SocialStatus(string token80, CancellationToken token)
            {
                // The array order must match the type array on the next line and the interface's
                // parameter order, because values are paired with parameters by position. The
                // CancellationToken travels in the array like any other argument.
                var arguments = new object[] { token80, token };
                // The name plus the type list identify one interface method, so an overload with a
                // different signature would get its own function. The function returns object, and
                // the cast throws InvalidCastException if that object is not a Task of exactly
                // this response type.
                return ((Task<LoyaltyProgramSocialStatusResponseDto>)requestBuilder.BuildRestResultFuncForMethod("SocialStatus", new[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Value-type arguments are boxed into the array. For example, phoneNumber 1234567890
            /// and pointsAmount 50 become the elements at positions 1 and 2, matched to
            /// typeof(long) and typeof(int) in the key.
            /// </summary>
            public Task<PointsTransferResponseDto> PointsTransferToAnotherUser(string token80, long phoneNumber, int pointsAmount, CancellationToken token)
            {
                var arguments = new object[] { token80, phoneNumber, pointsAmount, token };
                return ((Task<PointsTransferResponseDto>)requestBuilder.BuildRestResultFuncForMethod("PointsTransferToAnotherUser", new[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Same shape as PointsTransferToAnotherUser with one extra string, pointsType, at
            /// position 3. The key therefore has five types, so this lookup and the four-type
            /// lookup resolve to different functions even though both return
            /// PointsTransferResponseDto.
            /// </summary>
            public Task<PointsTransferResponseDto> StampsTransferToAnotherUser(string token80, long phoneNumber, int pointsAmount, string pointsType, CancellationToken token)
            {
                var arguments = new object[] { token80, phoneNumber, pointsAmount, pointsType, token };
                return ((Task<PointsTransferResponseDto>)requestBuilder.BuildRestResultFuncForMethod("StampsTransferToAnotherUser", new[] { typeof(string), typeof(long), typeof(int), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Takes no phone number, so the array has three elements: token80, pointsAmount and
            /// token, matched to string, int and CancellationToken.
            /// </summary>
            public Task<PointsTransferResponseDto> PointsTransferToLanmerioFund(string token80, int pointsAmount, CancellationToken token)
            {
                var arguments = new object[] { token80, pointsAmount, token };
                return ((Task<PointsTransferResponseDto>)requestBuilder.BuildRestResultFuncForMethod("PointsTransferToLanmerioFund", new[] { typeof(string), typeof(int), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Explicit interface implementation, reachable only through an ILoyaltyProgramApi
            /// reference; the call is a pure pass-through that adds nothing to the request.
            /// </summary>
            Task<LoyaltyProgramBalanceResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.Balance(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((Task<LoyaltyProgramBalanceResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Balance", new[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Same two-argument pattern as Balance; only the name string and the cast target
            /// differ, so renaming the interface method requires renaming the string literal here
            /// too.
            /// </summary>
            Task<LoyaltyProgramQrCodeResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.QrCode(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((Task<LoyaltyProgramQrCodeResponseDto>)requestBuilder.BuildRestResultFuncForMethod("QrCode", new[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// The LoyaltyCardBlockDto is passed as a plain object reference in the array; how it
            /// is written into the request is left to the function the builder returns.
            /// </summary>
            Task<LoyaltyProgramBlockCardResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.BlockCard(string token80, LoyaltyCardBlockDto request, CancellationToken token)
            {
                var arguments = new object[] { token80, request, token };
                return ((Task<LoyaltyProgramBlockCardResponseDto>)requestBuilder.BuildRestResultFuncForMethod("BlockCard", new[] { typeof(string), typeof(LoyaltyCardBlockDto), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// cardNumber and cardCvvNumber are both strings, so swapping them in the array would
            /// still match the type key yet send each value in the other's place. Their order must
            /// follow the interface declaration.
            /// </summary>
            Task<LoyaltyProgramBlockCardResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.BlockAndReissueCard(string token80, string cardNumber, string cardCvvNumber, CancellationToken token)
            {
                var arguments = new object[] { token80, cardNumber, cardCvvNumber, token };
                return ((Task<LoyaltyProgramBlockCardResponseDto>)requestBuilder.BuildRestResultFuncForMethod("BlockAndReissueCard", new[] { typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Task&lt;T&gt; is not covariant, so the cast must name
            /// Task&lt;IEnumerable&lt;LoyaltyProgramPurchaseDto&gt;&gt; exactly as the interface
            /// declares it; a Task of a list type would not cast.
            /// </summary>
            Task<System.Collections.Generic.IEnumerable<LoyaltyProgramPurchaseDto>> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.Purchases(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((Task<System.Collections.Generic.IEnumerable<LoyaltyProgramPurchaseDto>>)requestBuilder.BuildRestResultFuncForMethod("Purchases", new[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// transactionId sits between token80 and the token, giving the key string, string,
            /// CancellationToken. Other methods share that type list, so the name string is what
            /// keeps these lookups apart.
            /// </summary>
            Task<TransactionDetailsDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.TransactionDetails(string token80, string transactionId, CancellationToken token)
            {
                var arguments = new object[] { token80, transactionId, token };
                return ((Task<TransactionDetailsDto>)requestBuilder.BuildRestResultFuncForMethod("TransactionDetails", new[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// This method checks nothing itself, so any failure of the request or of decoding the
            /// sequence shows up through the returned task rather than here.
            /// </summary>
            Task<System.Collections.Generic.IEnumerable<LoyaltyExpirationPointsResponseDto>> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.ExpirationPoints(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((Task<System.Collections.Generic.IEnumerable<LoyaltyExpirationPointsResponseDto>>)requestBuilder.BuildRestResultFuncForMethod("ExpirationPoints", new[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Returns the builder's task directly without awaiting it; only the name and the DTO
            /// type differ from Balance.
            /// </summary>
            Task<LoyaltyDelayedPointsDTO> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.DelayedPoints(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((Task<LoyaltyDelayedPointsDTO>)requestBuilder.BuildRestResultFuncForMethod("DelayedPoints", new[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// request is declared as object, so the key uses typeof(object) whatever the runtime
            /// type of the passed value. The lookup follows the interface's declared parameter
            /// type, not the argument's actual class.
            /// </summary>
            Task<LoyaltyEnrollmentDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.Enrollment(string token80, object request, CancellationToken token)
            {
                var arguments = new object[] { token80, request, token };
                // The cast to Task<LoyaltyEnrollmentDto> depends on the function chosen by the
                // name and types, not on what was passed as request.
                return ((Task<LoyaltyEnrollmentDto>)requestBuilder.BuildRestResultFuncForMethod("Enrollment", new[] { typeof(string), typeof(object), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Explicit implementation behind the public SocialStatus above. Both build identical
            /// arrays and keys, so a change to one must be mirrored in the other to keep calls
            /// through the class and through the interface sending the same request.
            /// </summary>
            Task<LoyaltyProgramSocialStatusResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.SocialStatus(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((Task<LoyaltyProgramSocialStatusResponseDto>)requestBuilder.BuildRestResultFuncForMethod("SocialStatus", new[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Mirrors the public PointsTransferToAnotherUser, with the long and int boxed in the
            /// same positions, 1 and 2.
            /// </summary>
            Task<PointsTransferResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.PointsTransferToAnotherUser(string token80, long phoneNumber, int pointsAmount, CancellationToken token)
            {
                var arguments = new object[] { token80, phoneNumber, pointsAmount, token };
                return ((Task<PointsTransferResponseDto>)requestBuilder.BuildRestResultFuncForMethod("PointsTransferToAnotherUser", new[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Mirrors the public StampsTransferToAnotherUser with the same five-element array and
            /// five-type key.
            /// </summary>
            Task<PointsTransferResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.StampsTransferToAnotherUser(string token80, long phoneNumber, int pointsAmount, string pointsType, CancellationToken token)
            {
                var arguments = new object[] { token80, phoneNumber, pointsAmount, pointsType, token };
                return ((Task<PointsTransferResponseDto>)requestBuilder.BuildRestResultFuncForMethod("StampsTransferToAnotherUser", new[] { typeof(string), typeof(long), typeof(int), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// This duplicates the public PointsTransferToLanmerioFund.
            /// </summary>
            Task<PointsTransferResponseDto> global::Lanmerio.Common.LoyaltyProgram.Services.ILoyaltyProgramApi.PointsTransferToLanmerioFund(string token80, int pointsAmount, CancellationToken token)
            {
                // Interface callers reach this body; the public method with the same signature
                // runs only when called through the class type, yet both build the same request.
                var arguments = new object[] { token80, pointsAmount, token };
                return ((Task<PointsTransferResponseDto>)requestBuilder.BuildRestResultFuncForMethod("PointsTransferToLanmerioFund", new[] { typeof(string), typeof(int), typeof(CancellationToken) })(Client, arguments));
            }
        }

        /// <inheritdoc />
		[EditorBrowsable(EditorBrowsableState.Never)]
		[ExcludeFromCodeCoverage]
		[DebuggerNonUserCode]
		[Preserve]
		[Obfuscation(Exclude = true)]
        private partial class LanmerioCommonPersonalCabinetIPersonalCabinetApi : global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Supplies, per method name and parameter types, the function that builds and sends a
            /// request. It is set once in the constructor and shared by every method of this class.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public LanmerioCommonPersonalCabinetIPersonalCabinetApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Stored as-is, and every call passes this same HttpClient to the builder's
                // function, so its base address and default headers apply to all requests made by
                // this client.
                Client = client;
                // The builder is kept for the object's lifetime; each method call asks it again
                // for the function rather than caching the result here.
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<TokenDto> Token10(CancellationToken cancellationToken)
            {
                // The only argument is the cancellation token, so the array and the key each hold
                // a single entry.
                var arguments = new object[] { cancellationToken };
                // Uses new Type[] where the loyalty class uses new[]; both create a Type array, so
                // the key has the same form.
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token10", new Type[] { typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<TokenDto> Token20(string password, string login, CancellationToken cancellationToken)
            {
                // Example: Token20("p", "u", ct) yields arguments { "p", "u", ct } against the key
                // { string, string, CancellationToken }, with position 0 bound to password and
                // position 1 to login.
                var arguments = new object[] { password, login, cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token20", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<string> NewYearGameToken(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                // In Refit, a Task<string> result carries the response body as text rather than a
                // deserialized object, which is why the cast target here is Task<string>.
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("NewYearGameToken", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<TokenDto> Token80(string phone, string pin, string deviceId, CancellationToken cancellationToken)
            {
                // phone, pin and deviceId are three strings in fixed positions. Token80ByEmail has
                // the same four-type key under a different name, so only the name tells the two
                // lookups apart.
                var arguments = new object[] { phone, pin, deviceId, cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token80", new Type[] { typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<TokenDto> Token80ByEmail(string email, string password, string deviceId, CancellationToken cancellationToken)
            {
                // Same shape as Token80, with email and password in place of phone and pin.
                var arguments = new object[] { email, password, deviceId, cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token80ByEmail", new Type[] { typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<TokenDto> BindPhoneToEmail(string phoneToken80, string email, string password, string deviceId, CancellationToken cancellationToken)
            {
                // Five arguments: phoneToken80 followed by email, password and deviceId. The four
                // strings must stay in this order to match the interface, since the key cannot
                // distinguish them.
                var arguments = new object[] { phoneToken80, email, password, deviceId, cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("BindPhoneToEmail", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<ProfileResponseDto> GetProfile(string token80, CancellationToken cancellationToken)
            {
                // Two-element call of token80 and then the cancellation token; GetSubscriptions
                // below has the identical key shape under a different name.
                var arguments = new object[] { token80, cancellationToken };
                return ((Task<ProfileResponseDto>)requestBuilder.BuildRestResultFuncForMethod("GetProfile", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<SubscriptionsListDto> GetSubscriptions(string token80, CancellationToken cancellationToken)
            {
                var arguments = new object[] { token80, cancellationToken };
                return ((Task<SubscriptionsListDto>)requestBuilder.BuildRestResultFuncForMethod("GetSubscriptions", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<ProfileResponseDto> UpdateProfile(Lanmerio.Common.PersonalCabinet.DTO.ProfileDto profileDto, string token80, CancellationToken cancellationToken)
            {
                // Here the ProfileDto comes first and token80 second, so both the array and the
                // key put the DTO type at position 0, following the interface's order.
                var arguments = new object[] { profileDto, token80, cancellationToken };
                return ((Task<ProfileResponseDto>)requestBuilder.BuildRestResultFuncForMethod("UpdateProfile", new Type[] { typeof(Lanmerio.Common.PersonalCabinet.DTO.ProfileDto), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<CreateNewAccountResponseDto> CreateNewAccount(Lanmerio.Common.PersonalCabinet.DTO.ProfileDto profileDto, string token80, CancellationToken cancellationToken)
            {
                // Same argument list and key types as UpdateProfile; only the name and the
                // response type CreateNewAccountResponseDto differ, so the string literal is what
                // routes the call to the right function.
                var arguments = new object[] { profileDto, token80, cancellationToken };
                return ((Task<CreateNewAccountResponseDto>)requestBuilder.BuildRestResultFuncForMethod("CreateNewAccount", new Type[] { typeof(Lanmerio.Common.PersonalCabinet.DTO.ProfileDto), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<CheckPhoneDto> CheckPhone(string token20, string phone, string deviceid, bool needHash, CancellationToken cancellationToken)
            {
                // needHash is a bool boxed into the array at position 3 and matched to
                // typeof(bool); the first argument here is token20, which the key records only as
                // string.
                var arguments = new object[] { token20, phone, deviceid, needHash, cancellationToken };
                return ((Task<CheckPhoneDto>)requestBuilder.BuildRestResultFuncForMethod("CheckPhone", new Type[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<ValidateTokenDto> ValidateToken(string token20, CancellationToken cancellationToken)
            {
                // Single-token call with the key { string, CancellationToken }, the same type list
                // as GetProfile and separated from it only by the name.
                var arguments = new object[] { token20, cancellationToken };
                return ((Task<ValidateTokenDto>)requestBuilder.BuildRestResultFuncForMethod("ValidateToken", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<BasePersonalCabinetResponseDto> CheckAccount(string token80, CheckAccountRequestDto dto, CancellationToken cancellationToken)
            {
                // CheckAccountRequestDto goes in as an object reference; its serialization is left
                // to the builder's function.
                var arguments = new object[] { token80, dto, cancellationToken };
                return ((Task<BasePersonalCabinetResponseDto>)requestBuilder.BuildRestResultFuncForMethod("CheckAccount", new Type[] { typeof(string), typeof(CheckAccountRequestDto), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<BasePersonalCabinetResponseDto> BeginVerifyPhone(string token80, string phone, bool needHash, CancellationToken cancellationToken)
            {
                // Four-element array with a boxed bool at position 2, so the key is string,
                // string, bool, CancellationToken.
                var arguments = new object[] { token80, phone, needHash, cancellationToken };
                return ((Task<BasePersonalCabinetResponseDto>)requestBuilder.BuildRestResultFuncForMethod("BeginVerifyPhone", new Type[] { typeof(string), typeof(string), typeof(bool), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<BasePersonalCabinetResponseDto> VerifyPhone(string token80, string phone, string pin, CancellationToken cancellationToken)
            {
                // token80, phone and pin must stay in that order to line up with the key's three
                // typeof(string) entries.
                var arguments = new object[] { token80, phone, pin, cancellationToken };
                return ((Task<BasePersonalCabinetResponseDto>)requestBuilder.BuildRestResultFuncForMethod("VerifyPhone", new Type[] { typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<LogoutResponseDto> Logout(string token80, bool forAll, string osType, string mobileType, string resolution)
            {
                // Takes no CancellationToken, so the array and the key hold only the five values
                // and a caller cannot cancel this request through this method. forAll is boxed as
                // bool at position 1.
                var arguments = new object[] { token80, forAll, osType, mobileType, resolution };
                return ((Task<LogoutResponseDto>)requestBuilder.BuildRestResultFuncForMethod("Logout", new Type[] { typeof(string), typeof(bool), typeof(string), typeof(string), typeof(string) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<RecoverPasswordResponseDto> RecoverPassword(string email)
            {
                // Single-argument key { string }; like Logout, PasswordExists and ChangePassword,
                // this method gives the caller no way to cancel the call.
                var arguments = new object[] { email };
                return ((Task<RecoverPasswordResponseDto>)requestBuilder.BuildRestResultFuncForMethod("RecoverPassword", new Type[] { typeof(string) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<PasswordExistResponseDto> PasswordExists(string token80)
            {
                // Sends only token80, with no cancellation token in either the array or the key.
                var arguments = new object[] { token80 };
                return ((Task<PasswordExistResponseDto>)requestBuilder.BuildRestResultFuncForMethod("PasswordExists", new Type[] { typeof(string) })(Client, arguments));
            }

            /// <inheritdoc />
            public Task<PasswordExistResponseDto> ChangePassword(string token80, string oldPassword, string newPassword)
            {
                // ChangePassword reuses PasswordExistResponseDto as its result, so its cast
                // targets the same Task type as PasswordExists while the name key differs.
                var arguments = new object[] { token80, oldPassword, newPassword };
                return ((Task<PasswordExistResponseDto>)requestBuilder.BuildRestResultFuncForMethod("ChangePassword", new Type[] { typeof(string), typeof(string), typeof(string) })(Client, arguments));
            }

            /// <summary>
            /// Called through IPersonalCabinetApi, it builds the same one-element array and key as
            /// the public Token10 above.
            /// </summary>
            Task<TokenDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.Token10(CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token10", new Type[] { typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Mirrors the public Token20 and keeps password before login.
            /// </summary>
            Task<TokenDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.Token20(string password, string login, CancellationToken cancellationToken)
            {
                var arguments = new object[] { password, login, cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token20", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Mirrors the public NewYearGameToken. Its cancellation parameter is named token,
            /// which changes nothing in the array or key, since only types and order are used.
            /// </summary>
            Task<string> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.NewYearGameToken(string token80, CancellationToken token)
            {
                var arguments = new object[] { token80, token };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("NewYearGameToken", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Mirrors the public Token80 with the same four-entry array and key.
            /// </summary>
            Task<TokenDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.Token80(string phone, string pin, string deviceId, CancellationToken cancellationToken)
            {
                var arguments = new object[] { phone, pin, deviceId, cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token80", new Type[] { typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }

            /// <summary>
            /// Like the other explicit implementations, it must stay in step with the public
            /// Token80ByEmail so that calls through the class and through the interface send the
            /// same request.
            /// </summary>
            Task<TokenDto> global::Lanmerio.Common.PersonalCabinet.IPersonalCabinetApi.Token80ByEmail(string email, string password, string deviceId, CancellationToken cancellationToken)
            {
                var arguments = new object[] { email, password, deviceId, cancellationToken };
                return ((Task<TokenDto>)requestBuilder.BuildRestResultFuncForMethod("Token80ByEmail", new Type[] { typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments));
            }
        }
    }
}
