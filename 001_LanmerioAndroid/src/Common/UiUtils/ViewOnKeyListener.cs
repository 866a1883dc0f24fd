/*
 * Wraps a delegate as a Java key listener. Its bool result tells Android whether the key was
 * consumed, and a null delegate reports false.
 */
using Android.Views;
using Java.Lang;
using System;

namespace Lanmerio.Android.Common.UiUtils;

public class ViewOnKeyListener : Java.Lang.Object, View.IOnKeyListener
{
    readonly Func<View, Keycode, KeyEvent, bool> _action;

    public ViewOnKeyListener(Func<View?, Keycode, KeyEvent?, bool>? action)
    {
        _action = action;
    }

    public bool OnKey(View? v, Keycode keyCode, KeyEvent? e)
        => _action?.Invoke(v, keyCode, e) ?? false;
}
