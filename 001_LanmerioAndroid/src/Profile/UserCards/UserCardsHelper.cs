using AndroidX.ConstraintLayout.Widget;
namespace Lanmerio.Android.Profile.UserCards
{
    public static class UserCardsHelper
    {
        /// <summary>
        /// Hides the content view and shows the delete view for one second, then shows both. Does
        /// nothing unless both views are given.
        /// </summary>
        public static async System.Threading.Tasks.Task ShowRemoveLabel(global::Android.Widget.FrameLayout? deleteView = null,
            ConstraintLayout? contentView = null)
        {
            if (deleteView != null && contentView != null)
            {
                contentView.Visibility = global::Android.Views.ViewStates.Invisible;
                deleteView.Visibility = global::Android.Views.ViewStates.Visible;
                // The awaiting caller is held up for this full second before it continues.
                await System.Threading.Tasks.Task.Delay(1000);
                contentView.Visibility = global::Android.Views.ViewStates.Visible;
                deleteView.Visibility = global::Android.Views.ViewStates.Visible;
            }
        }
    }
}
