// Stand-in for the Android host: what the screen shows over the activities and fragments. Stand-in-only
// API, for the host program (stubs/AndroidHost) and tests:
//   HostDisplay.Shown      raised on the main loop with each dialog and snackbar that comes up;
//   HostDisplay.Dialogs    the dialogs up over the activity in front, the last shown last.
using System;
using System.Collections.Generic;

namespace Android.App
{
    public static class HostDisplay
    {
        public static event Action<Java.Lang.Object> Shown;

        public static IReadOnlyList<Dialog> Dialogs => Dialog.Showing.FindAll(d => d.Context is not Activity activity || activity == AndroidHost.CurrentActivity);

        internal static void RaiseShown(Java.Lang.Object shown)
        {
            HostTouches.Changed();
            Shown?.Invoke(shown);
        }
    }
}
