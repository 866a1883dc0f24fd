using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Lanmerio.Common.Cashback.Wallet;

namespace Lanmerio.Android.Cashback.Wallet;

/// <summary>
/// Google Wallet on Android: a pass is added by opening its save link, which the Wallet app or
/// the browser handles. The iOS Wallet calls have no Android counterpart and report false.
/// </summary>
public class WalletPassManager : IWalletPassManager
{
    public Task<bool> AddPassAndroid(string addUrl)
    {
        if (string.IsNullOrWhiteSpace(addUrl))
        {
            return Task.FromResult(false);
        }

        try
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(addUrl));
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return Task.FromResult(true);
        }
        catch (Exception)
        {
            return Task.FromResult(false);
        }
    }

    public Task<bool> LoyaltyQrPassCheckiOS()
    {
        return Task.FromResult(false);
    }

    public Task<bool> AddPassiOS(Stream fileStream)
    {
        return Task.FromResult(false);
    }
}
