/*
 * Maps a log entry's flags to how its row looks. An error entry gets the error_red colour and a
 * visible marker, and any other entry gets color_title with the marker gone. The description flag
 * shows or hides the description in the same way.
 */
using Android.Graphics;
using Android.Util;
using Android.Views;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Color = Android.Graphics.Color;

namespace Lanmerio.Android.Logs
{

    public static class LogMenuConverter
    {
        /// <summary>
        /// The colour is resolved through the application context, so no activity has to be alive.
        /// </summary>
        public static Color ColorFromIsError(bool isErrorEntry)
        {
            if (isErrorEntry)
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.error_red));

            return new Color(AndroidX.Core.Content.ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.color_title));
        }

        public static ViewStates ViewStateFromIsError(bool isErrorEntry)
        {
            if (isErrorEntry)
                return ViewStates.Visible;

            return ViewStates.Gone;
        }

        public static ViewStates ViewStateFromIsDescriptionVisible(bool isDescriptionVisible)
        {
            if (isDescriptionVisible)
                return ViewStates.Visible;

            return ViewStates.Gone;
        }
    }
}
