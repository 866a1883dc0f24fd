/*
 * Calls a handler with a view on the next global layout pass, then unregisters itself so later
 * layout passes do not call it again.
 */
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Lanmerio.Android.Common
{
    public class OneTimeOnGlobalLayoutListener : Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private readonly View _view;
        private readonly System.Action<View> _onGlobalLayoutHandler;

        public OneTimeOnGlobalLayoutListener(View view, System.Action<View> onGlobalLayoutHandler)
        {
            _view = view;
            _onGlobalLayoutHandler = onGlobalLayoutHandler;
        }

        public void OnGlobalLayout()
        {
            // A null handler is allowed; the listener still unregisters afterwards.
            _onGlobalLayoutHandler?.Invoke(_view);
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
        }
    }
}
