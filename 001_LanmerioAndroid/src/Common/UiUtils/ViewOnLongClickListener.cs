/*
 * Wraps an Action<View> as a long-click listener that always returns true, reporting the long
 * click as consumed after the action runs.
 */
using Android.Views;
using Java.Lang;
using System;

namespace Lanmerio.Android.Common.UiUtils;

public class ViewOnLongClickListener : Java.Lang.Object, View.IOnLongClickListener
{
    private readonly Action<View> _action;

    public ViewOnLongClickListener(Action<View> action)
    {
        _action = action;
    }

    #region Overridden methods

    public bool OnLongClick(View v)
    {
        _action.Invoke(v);
        return true;
    }
    #endregion
}
