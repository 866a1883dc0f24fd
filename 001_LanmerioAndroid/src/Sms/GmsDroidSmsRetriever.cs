/*
 * Starts the Google Play services SMS Retriever and passes each retrieved message on to registered
 * listeners. Prepare starts the platform listening, and the broadcast receiver later hands
 * messages to RetrieveSms. RetrieveSms notifies the listeners registered at that moment.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.App;
using Android.Gms.Auth.Api.Phone;
using Android.Gms.Extensions;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Sms;
using DryIoc;

namespace Lanmerio.Android.Sms;

public class GmsDroidSmsRetriever : IAndroidSmsRetriever
{
    private List<ISmsRetrieverListener> _listeners = new();

    public async Task<bool> Prepare()
    {
        var client = SmsRetriever.GetClient(Application.Context);

        try
        {
            await client.StartSmsRetriever();
        }
        catch (Exception e)
        {
            // A start failure is reported and turned into false, so callers check the result
            // instead of catching.
            DevAnalytics.Report("Failed to start sms retriever", e);
            return false;
        };

        return true;
    }

    public IDisposable AddListener(ISmsRetrieverListener listener)
    {
        _listeners.Add(listener);

        // Disposing the returned handle unregisters this listener.
        return Disposable.Create(_listeners, l => l.Remove(listener));
    }

    public void RetrieveSms(string sms)
    {
        // Iterating a copy lets a listener dispose its subscription inside the callback without
        // changing the list being walked.
        new List<ISmsRetrieverListener>(_listeners).ForEach(l => l.OnSmsRecieved(sms));
    }
}
