/*
 * Adapts the Mindbox mobile SDK to the shared IMindboxPlatformSdk interface on Android, passing
 * the application context to every SDK call. Init configures and starts the singleton SDK, and
 * ExecuteAsyncOperation forwards a named operation with its JSON body. Each method catches any
 * exception and discards it, so neither one throws to its caller.
 */
using System.Collections.Generic;
using Android.App;
using Lanmerio.Common.Analytics.MindboxSdk;
using Cloud.Mindbox.Mobile_sdk;
using Cloud.Mindbox.Mobile_sdk.Pushes;
using Exception = System.Exception;

namespace Lanmerio.Android.Analytics.MindboxSdk;

public class MindboxAndroidSdk : IMindboxPlatformSdk
{
    public void Init(string previousDeviceUuid)
    {
        try
        {
            var endpoint = "api.mindbox.ru";
            var apiKey = "YOUR_MINDBOX_ENDPOINT_ID";

            Mindbox.Instance.SetLogLevel(Logger.Level.Verbose);
            var builder = new MindboxConfiguration.Builder(Application.Context, endpoint, apiKey);
            // The configuration asks the SDK to create a customer and, when one is created, to
            // subscribe it.
            builder.ShouldCreateCustomer(true);
            builder.SubscribeCustomerIfCreated(true);
            builder.Build();
            var config = new MindboxConfiguration(builder);
            // The SDK starts with an empty push-service list, so no push provider is registered
            // here.
            Mindbox.Instance.Init(Application.Context, config, new List<IMindboxPushService> { });
        }
        catch (Exception ex)
        {
        }
    }

    public void ExecuteAsyncOperation(string operationSystemName, string operationBodyJson)
    {
        try
        {
            // The operation name and JSON body pass through unchanged, so the caller must build
            // the body.
            Mindbox.Instance.ExecuteAsyncOperation(
                context: Application.Context,
                operationSystemName: operationSystemName,
                operationBodyJson: operationBodyJson);
        }
        catch (Exception ex)
        {
        }
    }
}
