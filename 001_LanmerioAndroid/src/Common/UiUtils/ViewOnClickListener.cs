/*
 * Adapts an Action<View> into a Java click listener, so a lambda can be passed where
 * View.IOnClickListener is expected.
 */
using Android.Views;
using Java.Lang;
using System;

namespace Lanmerio.Android.Common.UiUtils;

public class ViewOnClickListener : Java.Lang.Object, View.IOnClickListener
{
    readonly Action<View> _action;

    public ViewOnClickListener(Action<View> action)
    {
        _action = action;
    }

    public void OnClick(View v)
    {
        _action.Invoke(v);
    }
}
