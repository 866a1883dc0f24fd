/*
 * Text span that runs a caller-supplied action each time its range of text is clicked.
 */
using System;
using Android.Text.Style;
using Android.Views;

namespace Lanmerio.Android.Common;

public class ClickableActionSpan : ClickableSpan
{
    private readonly Action _onClick;

    public ClickableActionSpan(Action onClick)
    {
        _onClick = onClick;
    }

    public override void OnClick(View widget)
    {
        _onClick.Invoke();
    }
}
