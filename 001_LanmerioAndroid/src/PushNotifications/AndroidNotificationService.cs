/*
 * Handles taps on push notifications. NotificationIntentReceiver forwards the tapped intent, with
 * its extras intact, to the active or launch activity. AndroidNotificationService then dismisses
 * the notification and reports the click, to Mindbox when the intent carries a message key and to
 * the Loymax token service otherwise. It also passes any click URL to the universal links service,
 * and IsNotificationIntent reports whether an intent carries that message key.
 */
using System;
using Android.Content;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics.Loymax;
using Lanmerio.Common.UniversalLinks;
using Java.Lang;
using AndroidApp = Android.App;

namespace Lanmerio.Android.PushNotifications;

public sealed class AndroidNotificationService
{
    /// <summary>
    /// HandleIntent cancels the notification that was posted under this id.
    /// </summary>
    public const int NotificationId = 7421;
    public const string NotificationChannelId = "lanmerio_notification_channel";
    private readonly IUniversalLinksService _appLinks;
    private readonly LoymaxPushTokenService _loymaxPushTokenService;

    public AndroidNotificationService(IUniversalLinksService appLinks, LoymaxPushTokenService loymaxPushTokenService)
    {
        _appLinks = appLinks;
        _loymaxPushTokenService = loymaxPushTokenService;
    }

    public void HandleIntent(global::Android.Content.Context context, Intent intent)
    {
        global::AndroidX.Core.App.NotificationManagerCompat.From(context).Cancel(NotificationId);
        var messageId = intent.GetStringExtra("messageId");
        var messageUniqueKey = intent.GetStringExtra("messageUniqueKey");
        var buttonUniqueKey = intent.GetStringExtra("buttonUniqueKey");
        var clickUrl = intent.GetStringExtra("clickUrl");

        if (!string.IsNullOrEmpty(messageUniqueKey))
        {
            // When a button key is present, the button click is reported first and the message
            // click follows, so a button tap yields both calls.
            if (buttonUniqueKey != null)
            {
                Cloud.Mindbox.Mobile_sdk.Mindbox.Instance.OnPushClicked(context, messageUniqueKey, buttonUniqueKey);
            }
            
            Cloud.Mindbox.Mobile_sdk.Mindbox.Instance.OnPushClicked(context, messageUniqueKey);
        }
        else
        {
            // Intents without a Mindbox message key are treated as Loymax pushes, and messageId is
            // null when that extra is absent.
            _loymaxPushTokenService.OnPushClicked(messageId);
        }

        // The link is handled whichever provider sent the push, and HandleLink runs
        // fire-and-forget, so HandleIntent returns without waiting for it.
        if (_appLinks.ShouldHandleLink(clickUrl))
        {
            _appLinks.HandleLink(clickUrl).SafeFireAndForget();
        }
    }

    public static bool IsNotificationIntent(Intent? intent)
    {
        if (intent is null)
        {
            return false;
        }

        // Only a non-blank messageUniqueKey marks an intent as a notification tap, so an intent
        // that carries just messageId returns false.
        return !string.IsNullOrWhiteSpace(intent.GetStringExtra("messageUniqueKey"));

    }
}

[BroadcastReceiver(Enabled = true, Exported = false)]
public class NotificationIntentReceiver : BroadcastReceiver
{
    
    public override void OnReceive(Context context, Intent intent)
    {
        // Below API level 31 this broadcast closes system dialogs such as the notification shade;
        // from level 31 on, apps may not send it.
        if (!OperatingSystem.IsAndroidVersionAtLeast(31))
        {
#pragma warning disable CS0618
            context.SendBroadcast(new Intent(global::Android.Content.Intent.ActionCloseSystemDialogs));
#pragma warning restore CS0618
        }

        var launchActivitType = Helpers.ActivityHelper.GetActiveOrLaunchActivity();
        // The received intent is pointed at the activity type and keeps its extras. SetFlags
        // replaces any earlier flags, and NewTask is needed because a receiver's context is not an
        // activity.
        intent.SetClass(context, launchActivitType);
        intent.SetFlags(ActivityFlags.NewTask);
        context.StartActivity(intent);
    }
}
