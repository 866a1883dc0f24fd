/*
 * Treats an intent as an app link when it is non-null and its action is ACTION_VIEW; the intent's
 * data is not checked.
 */
using Android.Content;

namespace Lanmerio.Android.AppLinks;

public static class AppLinksHelper
{
    public static bool IsAppLinkIntent(Intent? intent)
    {
        if (intent == null)
        {
            return false;
        }

        if (intent.Action == Intent.ActionView)
        {
            return true;
        }

        return false;
    }
}
