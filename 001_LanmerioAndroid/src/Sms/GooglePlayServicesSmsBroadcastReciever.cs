/*
 * Receives the SMS Retriever broadcast and, on success, forwards a non-empty message to the
 * IAndroidSmsRetriever resolved from the container. Listeners registered there then get the text.
 * Timeouts and other status codes end without effect.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.Phone;
using Lanmerio.Common.DependencyInjection;
using DryIoc;

namespace Lanmerio.Android.Sms;

/// <summary>
/// The permission limits senders to holders of SmsRetriever.SendPermission, and the filter matches
/// only the retrieved-SMS action.
/// </summary>
[BroadcastReceiver(Enabled = true, Exported = true, Permission = SmsRetriever.SendPermission), IntentFilter(new[] {SmsRetriever.SmsRetrievedAction})]
public class GooglePlayServicesSmsBroadcastReciever : BroadcastReceiver
{
    public override void OnReceive(Context context, Intent intent)
    {
        if (intent.Action != SmsRetriever.SmsRetrievedAction)
            return;

        var extras = intent.Extras;

        if (extras == null)
            return;

        // The status extra is cast to Statuses before its code is read.
        var statusCode = ((global::Android.Gms.Common.Apis.Statuses) extras.Get(SmsRetriever.ExtraStatus)).StatusCode;

        switch (statusCode)
        {
            case global::Android.Gms.Common.Apis.CommonStatusCodes.Success:
                string sms = (string) extras.Get(SmsRetriever.ExtraSmsMessage);
                // Empty or null texts are skipped; the retriever is resolved on each broadcast
                // because the receiver takes no constructor arguments.
                if (!string.IsNullOrEmpty(sms))
                    DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IAndroidSmsRetriever>().RetrieveSms(sms);
                break;

            case global::Android.Gms.Common.Apis.CommonStatusCodes.Timeout:
                break;
        }
    }
}
