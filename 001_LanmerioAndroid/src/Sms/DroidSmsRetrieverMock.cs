/*
 * Stands in for the SMS retriever and does nothing: Prepare always reports success, listeners are
 * never stored or called, and their subscriptions do nothing when disposed.
 */
using System.Threading.Tasks;
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Gms.Auth.Api.Phone;
using Android.Gms.Extensions;
using Android.OS;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Sms;
using DryIoc;

namespace Lanmerio.Android.Sms;

public class DroidSmsRetrieverMock : IAndroidSmsRetriever
{
    public IDisposable AddListener(ISmsRetrieverListener listener)
    {
        return Disposable.Create(() => {});
    }

    public Task<bool> Prepare()
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// Incoming text is dropped, so no listener ever receives it.
    /// </summary>
    public void RetrieveSms(string sms)
    {
    }
}
