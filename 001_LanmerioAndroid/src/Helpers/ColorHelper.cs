/*
 * Turns a color resource id into a Color, resolved through the given context.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;

namespace Lanmerio.Android.Helpers;

public static class ColorHelper
{
    public static Color FromId(Context context, int colorId)
    {
        return new Color(ContextCompat.GetColor(context, colorId));
    }
}
