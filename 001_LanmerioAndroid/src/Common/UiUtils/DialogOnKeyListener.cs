/*
 * Forwards dialog key events to a delegate; the delegate's result goes back to Android, where true
 * marks the key as handled and stops further processing.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using System;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Common.UiUtils
{
    public class DialogOnKeyListener : Object, IDialogInterfaceOnKeyListener
    {
        private Func<IDialogInterface, Keycode, KeyEvent, bool> _action;

        public DialogOnKeyListener(Func<IDialogInterface, Keycode, KeyEvent, bool> action)
        {
            _action = action;
        }

        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return _action(dialog, keyCode, e);
        }
    }
}
