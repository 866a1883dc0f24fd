/*
 * Clickable text span that runs the given action on click and draws the link text without an
 * underline.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace Lanmerio.Android.Base;

internal sealed class ClearClickableSpan : ClickableSpan
{
    private readonly Action _clickAction;

    public ClearClickableSpan(Action clickAction) => _clickAction = clickAction;

    public override void OnClick(View widget) => _clickAction?.Invoke();

    public override void UpdateDrawState(TextPaint ds)
    {
        // TextPaint.UnderlineColor exists only from API 29, so older versions rely on
        // UnderlineText alone.
        if (OperatingSystem.IsAndroidVersionAtLeast(29))
        {
            ds.UnderlineColor = (int)Color.Transparent;
        }

        ds.UnderlineText = false;
    }
}
