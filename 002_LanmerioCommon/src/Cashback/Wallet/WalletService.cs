/*
 * Requests wallet passes and pass-check results from IWalletApi. Each public method hands a lambda
 * to one of three private helpers, one per response shape: Android check, Android pass and iOS
 * pass file. Each helper first loads the saved token and stops with its error if that fails. It
 * then runs the request through IRequestExecutor, checks the response and converts errors to
 * DomainError.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Cashback.Wallet.DTO;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback.Wallet
{
    public class WalletService : IWalletService
    {
        private readonly ITokenService _tokenService;
        private readonly IRequestExecutor _requestExecutor;
        private readonly IWalletApi _walletApi;
        private readonly IDeviceService _deviceService;

        public WalletService(IWalletApi walletApi, ITokenService tokenService, IRequestExecutor requestExecutor, IDeviceService deviceService)
        {
            _walletApi = walletApi;
            _tokenService = tokenService;
            _requestExecutor = requestExecutor;
            _deviceService = deviceService;
        }

        public async Task<Result<PassCheckAndroidDTO, DomainError>> LoyaltyQrPassCheckAndroid()
        {
            // The device Udid is sent along with the token.
            return await QrPassAndroidCheck((tokenModel, deviceId, cancellationToken)
                => _walletApi.LoyaltyQrPassCheckAndroid(tokenModel.Token, deviceId, cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Result<PassAndroidDTO, DomainError>> CashbackQrPassAndroid()
        {
            // The helper supplies a device id, but this endpoint receives only the token; the
            // loyalty variant below sends both.
            return await QrPassAndroid((tokenModel, deviceId, cancellationToken) 
                => _walletApi.CashbackQrPassAndroid(tokenModel.Token, cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Result<PassAndroidDTO, DomainError>> LoyaltyQrPassAndroid()
        {
            return await QrPassAndroid((tokenModel, deviceId, cancellationToken)
                    => _walletApi.LoyaltyQrPassAndroid(tokenModel.Token, deviceId, cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Result<PassiOSDTO, DomainError>> CashbackQrPassiOS()
        {
            return await QrPassiOS((token, cancellationToken)
                => _walletApi.CashbackQrPassiOS(token.Token, cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Result<PassiOSDTO, DomainError>> LoyaltyQrPassiOS()
        {
            return await QrPassiOS((token, cancellationToken) 
                => _walletApi.LoyaltyQrPassiOS(token.Token, cancellationToken)).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Any non-null check response counts as success. A null body becomes UnknownServiceError
        /// before the conversion to DomainError.
        /// </summary>
        private async Task<Result<PassCheckAndroidDTO, DomainError>> QrPassAndroidCheck(Func<TokenModel, string, CancellationToken, Task<PassCheckAndroidDTO>> requestFactory)
        {
            Result<TokenModel, DomainError> token80 = await _tokenService.SavedToken80().ConfigureAwait(false);
            if (token80.IsFailure)
            {
                return Result.Failure<PassCheckAndroidDTO, DomainError>(token80.Error);
            }
            
            // Udid is read inside the executor's lambda, when the request runs, not when the
            // helper is entered.
            var result = (await _requestExecutor.Execute(ct => requestFactory(token80.Value, _deviceService.Udid, ct)).ConfigureAwait(false))
                .Ensure(x => x is not null, new UnknownServiceError())
                .Map(x => x!)
                .MapError(x => x.ToBaseDomainError());

            return result;
        }
        
        private async Task<Result<PassAndroidDTO, DomainError>> QrPassAndroid(Func<TokenModel, string, CancellationToken, Task<PassAndroidDTO?>> requestFactory)
        {
            Result<TokenModel, DomainError> token80 = await _tokenService.SavedToken80().ConfigureAwait(false);
            if (token80.IsFailure)
            {
                return Result.Failure<PassAndroidDTO, DomainError>(token80.Error);
            }
            
            // A response succeeds only when it has a non-empty AddUrl. A null body or an empty URL
            // becomes UnknownServiceError, converted to DomainError like executor errors.
            var result = (await _requestExecutor.Execute(ct => requestFactory(token80.Value, _deviceService.Udid, ct)).ConfigureAwait(false))
                .Ensure(x => !string.IsNullOrEmpty(x?.AddUrl), new UnknownServiceError())
                .Map(x => x!)
                .MapError(x => x.ToBaseDomainError());

            return result;
        }

        /// <summary>
        /// The iOS endpoints return the raw HttpResponseMessage instead of a DTO, so this helper
        /// checks the content type and reads the body itself.
        /// </summary>
        private async Task<Result<PassiOSDTO, DomainError>> QrPassiOS(Func<TokenModel, CancellationToken, Task<HttpResponseMessage>> requestFactory)
        {
            Result<TokenModel, DomainError> token80 = await _tokenService.SavedToken80().ConfigureAwait(false);
            if (token80.IsFailure)
            {
                return Result.Failure<PassiOSDTO, DomainError>(token80.Error);
            }

            // The response is accepted only when its media type contains vnd.apple.pkpass. For
            // example, a body sent as application/json fails the check and becomes
            // UnknownServiceError. An accepted body is read as a stream into PassiOSDTO. Errors,
            // including the one from Ensure, are converted with ToBaseDomainError.
            var result = await (await _requestExecutor.Execute(ct => requestFactory(token80.Value, ct)).ConfigureAwait(false))
                .Ensure(x => x.Content.Headers.ContentType?.MediaType?.Contains("vnd.apple.pkpass") == true, new UnknownServiceError())
                .MapAsync(async x => new PassiOSDTO() { FileStream = await x.Content.ReadAsStreamAsync().ConfigureAwait(false) }, x => x.ToBaseDomainError())
                .ConfigureAwait(false);

            return result;
        }
    }
}
