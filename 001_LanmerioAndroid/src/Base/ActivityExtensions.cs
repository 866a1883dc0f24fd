using Android.App;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Lanmerio.Android.Base;

public static class ActivityExtensions
{
    /// <summary>
    /// Density-independent pixels to physical pixels for the activity's display.
    /// </summary>
    public static float ConvertDpToPx(this Activity activity, float dp)
    {
        return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, activity.Resources.DisplayMetrics);
    }

    public static int GetScreenWidthInPixels(this Activity activity)
    {
        return activity.Resources.DisplayMetrics.WidthPixels;
    }

    /// <summary>
    /// The root of the activity's window, or null before the window has a view.
    /// </summary>
    public static View GetRootView(this Activity activity)
    {
        return activity.Window?.DecorView?.RootView;
    }

    /// <summary>
    /// Hides the soft keyboard of the view that has the focus in the activity.
    /// </summary>
    public static void HideKeyboard(this Activity activity)
    {
        var view = activity.CurrentFocus ?? activity.Window?.DecorView;
        if (view == null)
        {
            return;
        }

        InputMethodManager.FromContext(activity)?.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
    }
}
