/*
 * Lets TextViews react to taps on ClickableSpans without allowing selection, and clears any
 * selection when a tap misses a span. A single shared instance is created lazily on first use of
 * Instance.
 */
using System;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Java.Lang;
using Exception = System.Exception;

namespace Lanmerio.Android.Base;

public class ClickableMovementMethod : BaseMovementMethod
{
    private static readonly Lazy<ClickableMovementMethod>
        _lazyInstance = new(() => new ClickableMovementMethod());

    public static ClickableMovementMethod Instance => _lazyInstance.Value;

    public override bool OnTouchEvent(global::Android.Widget.TextView widget, ISpannable text, MotionEvent e)
    {
        var action = e.ActionMasked;
        if (action is MotionEventActions.Up or MotionEventActions.Down)
        {
            // Moves the touch point into text-layout coordinates by removing padding and adding
            // scroll; a touch at x=50 with 16 left padding and ScrollX 0 becomes x=34.
            var x = (int)e.GetX();
            var y = (int)e.GetY();
            x -= widget.TotalPaddingLeft;
            y -= widget.TotalPaddingTop;
            x += widget.ScrollX;
            y += widget.ScrollY;
            var layout = widget.Layout;
            var line = layout!.GetLineForVertical(y);
            var off = layout.GetOffsetForHorizontal(line, x);
            // With start and end both equal to the offset, this returns the spans that cover the
            // touched character.
            var outArray = text.GetSpans(off, off, Class.FromType(typeof(ClickableSpan)));
            if (outArray is {Length: > 0})
            {
                // When spans overlap, only the first one returned is clicked.
                if (outArray.GetValue(0) is ClickableSpan {} clickableSpan)
                {
                    // Down is consumed so that the matching Up reaches this method, but the click
                    // itself fires only on Up.
                    if (action == MotionEventActions.Up)
                    {
                        clickableSpan.OnClick(widget);
                    }

                    return true;
                }
            }

            // A tap that hits no span clears the selection and returns false, so the widget
            // handles the event normally.
            Selection.RemoveSelection(text);
        }

        return false;
    }

    public override bool CanSelectArbitrarily() => false;

    public override void Initialize(global::Android.Widget.TextView widget, ISpannable text)
    {
        Selection.RemoveSelection(text);
    }
}
