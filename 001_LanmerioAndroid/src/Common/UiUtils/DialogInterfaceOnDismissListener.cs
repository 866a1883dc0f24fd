/*
 * Runs one action when a dialog is dismissed or cancelled, whichever comes first. It can be
 * registered for both events, and the _invoked flag limits the action to a single call per
 * listener instance.
 */
using Android.Content;
using Java.Lang;
using System;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Common.UiUtils
{
    public class DialogInterfaceOnDismissListener : Object, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        private readonly Action _action;
        /// <summary>
        /// Never reset, so a reused listener instance stays silent after its first call.
        /// </summary>
        private bool _invoked;

        public DialogInterfaceOnDismissListener(Action action)
        {
            _action = action;
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            if (!_invoked)
            {
                _action?.Invoke();
                _invoked = true;
            }
        }

        public void OnCancel(IDialogInterface dialog)
        {
            if (!_invoked)
            {
                _action?.Invoke();
                _invoked = true;
            }
        }
    }
}
