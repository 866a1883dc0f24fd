/*
 * Inflates a layout named by a "layout" XML attribute into a custom ViewGroup. The attribute is
 * read with no namespace, and a leading '@' is stripped. The remaining name is then looked up as a
 * layout resource in the app's package.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Java.Lang;
using System;

namespace Lanmerio.Android.Common.UiExtensions;

public static class LayoutInflateExtension
{
    public static void InflateFromLayoutAttribute(this ViewGroup root, Context context, IAttributeSet attrs)
    {
        View.Inflate(context, GetLayoutIdFromAttributes(context, attrs), root);
    }

    // Take layoutName string from Android studio layout xml tag and return int layout code from R-code
    private static int GetLayoutIdFromAttributes(Context context, IAttributeSet attrs)
    {
        var attrName = attrs.GetAttributeValue(null, "layout") ?? throw new ArgumentException(@"layout", new Java.Lang.Exception("attribute not found"));
        var res = context.Resources;
        if (res is not null)
        {
            var layoutName = attrName.Length > 0 && attrName[0] == '@' ? attrName[1..] : attrName;
            // GetIdentifier returns 0 when no such layout exists, and that 0 is then passed to
            // View.Inflate.
            return res.GetIdentifier(layoutName, "layout", context.PackageName);
        }

        throw new NullReferenceException("layout");
    }
}
