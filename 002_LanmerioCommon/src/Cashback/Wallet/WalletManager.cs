/*
 * Decides whether the loyalty QR pass may be offered for the device wallet, and adds loyalty or
 * cashback passes to it. On Android devices other than Huawei, the backend is asked through
 * IWalletService; on iOS, IWalletPassManager answers. Adding a pass first fetches it from
 * IWalletService for the current platform, then hands it to IWalletPassManager. Every failure ends
 * as false, never as an exception or error result.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.DTO;
using Lanmerio.Common.Cashback.Wallet.DTO;
using Lanmerio.Common.Common;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices;

namespace Lanmerio.Common.Cashback.Wallet
{
    public class WalletManager : IWalletManager
    {
        private readonly IWalletPassManager _walletPassManager;
        private readonly IWalletService _walletService;
        private readonly IDeviceService _deviceService;

        public WalletManager(IWalletPassManager walletPassManager, IWalletService walletService, IDeviceService deviceService)
        {
            _walletPassManager = walletPassManager;
            _walletService = walletService;
            _deviceService = deviceService;
        }

        public async Task<bool> CanAddLoyaltyQr()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android && !_deviceService.IsHuawei)
            {
                var result = await _walletService.LoyaltyQrPassCheckAndroid(); 
                // A failed check request still yields true, so the add option stays available.
                // Only a successful response with CanAdd false hides it.
                return !result.IsSuccess || result.Value.CanAdd;
            }       
            
            // Reached by Huawei devices and by every non-Android platform. Huawei yields false,
            // since its platform is Android and not iOS. On iOS, the pass manager gives the
            // answer.
            return DeviceInfo.Platform == DevicePlatform.iOS && await _walletPassManager.LoyaltyQrPassCheckiOS();
        }

        public async Task<bool> AddLoyaltyQr() => await SaveToWallet(() => _walletService.LoyaltyQrPassAndroid(), () => _walletService.LoyaltyQrPassiOS());

        public async Task<bool> AddCashbackQr() => await SaveToWallet(() => _walletService.CashbackQrPassAndroid(), () => _walletService.CashbackQrPassiOS());

        /// <summary>
        /// Both factories are passed in, but only the one for the current platform is invoked. On
        /// any other platform neither runs, and false is returned.
        /// </summary>
        private async Task<bool> SaveToWallet(Func<Task<Result<PassAndroidDTO, DomainError>>> androidPassRequestFactory, Func<Task<Result<PassiOSDTO, DomainError>>> iOSPassRequestFactory)
        {
            var added = false;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var pass = await androidPassRequestFactory();
                // Android passes are added by URL. A failed request or an empty AddUrl leaves
                // added false.
                if (pass.IsSuccess && !string.IsNullOrEmpty(pass.Value.AddUrl))
                {
                    added = await _walletPassManager.AddPassAndroid(pass.Value.AddUrl);
                }
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var pass = await iOSPassRequestFactory();
                // iOS passes are added from the downloaded pass file stream. A failed request or a
                // null stream leaves added false.
                if (pass.IsSuccess && pass.Value.FileStream is not null)
                {
                    added =  await _walletPassManager.AddPassiOS(pass.Value.FileStream);
                }
            }
            return added;
        }
    }
}
