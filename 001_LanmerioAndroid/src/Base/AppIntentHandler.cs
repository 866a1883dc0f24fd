using Android.Content;
using AsyncAwaitBestPractices;
using DryIoc;
using Lanmerio.Android.AppLinks;
using Lanmerio.Android.PushNotifications;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.UniversalLinks;

namespace Lanmerio.Android.Base;

/// <summary>
/// Handles the intents an activity is opened with: a tapped push notification, or an app link
/// whose address the app can open.
/// </summary>
public class AppIntentHandler
{
    private readonly Context _context;

    public AppIntentHandler(Context context)
    {
        _context = context;
    }

    public void HandleIntent(Intent intent)
    {
        if (AndroidNotificationService.IsNotificationIntent(intent))
        {
            DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<AndroidNotificationService>().HandleIntent(_context, intent);
            return;
        }

        if (AppLinksHelper.IsAppLinkIntent(intent))
        {
            var link = intent.DataString;
            var universalLinks = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IUniversalLinksService>();
            if (universalLinks.ShouldHandleLink(link))
            {
                universalLinks.HandleLink(link).SafeFireAndForget();
            }
        }
    }
}
