/*
 * Forwards each string that page JavaScript passes to OnPostMessage on this WebView-exposed object
 * to the supplied callback.
 */
using System;
namespace Lanmerio.Android.Common;

public class JSPostMessageInterface : Java.Lang.Object
{
    public Action<string> OnMessageReceived;

    public JSPostMessageInterface(Action<string> onMessageReceived)
    {
        OnMessageReceived = onMessageReceived;
    }
    
    [global::Android.Webkit.JavascriptInterface, Java.Interop.Export("OnPostMessage")]
    public void OnPostMessage(string message)
    {
        OnMessageReceived?.Invoke(message);
    }
}
