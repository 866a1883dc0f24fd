// Stand-in for the Android host (Mono.Android): Android.App.PopBackStackFlags and Android.Manifest's
// permission names.
using System;

namespace Android.App
{
    [Flags]
    public enum PopBackStackFlags
    {
        None = 0,
        Inclusive = 1,
    }
}

namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
        }
    }
}
