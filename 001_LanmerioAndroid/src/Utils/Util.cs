/*
 * Converts between pixels and density-independent pixels using the real metrics of the default
 * display, which are read again on each call. The int overload returns an exact float, while both
 * float overloads truncate to int. For example, with density 2.75, 100 px gives 36.36 dp from the
 * int overload and 36 from the float one.
 */
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Utils;

public static class Util
{

    [SuppressMessage("Usage", "RS0030:Do not use banned APIs")]
    public static int ConvertPixelsToDp(float pixelValue)
    {
        var displayMetrics = GetDisplayMetrics();
        var dp = (int)(pixelValue / displayMetrics.Density);
        return dp;
    }

    [SuppressMessage("Usage", "RS0030:Do not use banned APIs")]
    public static float ConvertPixelsToDp(int pixelValue)
    {
        var displayMetrics = GetDisplayMetrics();
        float dp = pixelValue / displayMetrics.Density;
        return dp;
    }

    [SuppressMessage("Usage", "RS0030:Do not use banned APIs")]
    public static int ConvertDpToPixels(float dpValue)
    {
        var displayMetrics = GetDisplayMetrics();
        var px = (int)(dpValue * displayMetrics.Density);
        return px;
    }

    /// <summary>
    /// Reads the window service from the application context and fills the metrics for the whole
    /// physical display, system bars included.
    /// </summary>
    public static DisplayMetrics GetDisplayMetrics()
    {
        var wm = Application.Context.GetSystemService("window")!.JavaCast<IWindowManager>()!;
        var displayMetrics = new DisplayMetrics();
        wm.DefaultDisplay!.GetRealMetrics(displayMetrics);
        return displayMetrics;
    }
}
