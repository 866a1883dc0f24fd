// Stand-in for the Android host (Mono.Android): android.app.Dialog and DialogInterface. A dialog has its
// own window and content view; Show, Dismiss and Cancel raise the events and listeners as on the device
// (stand-in-only: IsShowing tells whether it is up; PerformBack presses back on it).
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views;

namespace Android.App
{
    [Register("android/app/Dialog")]
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private Window _window;
        private bool _cancelable = true;
        private IDialogInterfaceOnKeyListener _keyListener;
        private IDialogInterfaceOnDismissListener _dismissListener;
        private IDialogInterfaceOnCancelListener _cancelListener;
        private IDialogInterfaceOnShowListener _showListener;
        private bool _created;

        public Dialog(Context context) : this(context, 0)
        {
        }

        /// <summary>
        /// The theme id is ignored here, while Android's Dialog builds its context from that theme.
        /// </summary>
        public Dialog(Context context, int themeResId) => Context = context;

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }

        public Window Window => _window ??= new Window(Context);

        public View CurrentFocus => Window.CurrentFocus;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public bool IsShowing { get; private set; }

        /// <summary>The dialogs up, the last shown last (back goes to it first).</summary>
        internal static readonly System.Collections.Generic.List<Dialog> Showing = new System.Collections.Generic.List<Dialog>();

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public event EventHandler ShowEvent;

        public event EventHandler<DialogKeyEventArgs> KeyPress;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void OnBackPressed()
        {
            if (_cancelable)
                Cancel();
        }

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public void SetCancelable(bool flag) => _cancelable = flag;

        /// <summary>
        /// Ignored in this stub: on Android a touch outside the window then cancels the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        /// <summary>
        /// Both SetTitle overloads do nothing here; Android's Dialog sets the window's title.
        /// </summary>
        public void SetTitle(int titleId)
        {
        }

        public virtual void SetTitle(Java.Lang.ICharSequence title)
        {
        }

        public void SetOnKeyListener(IDialogInterfaceOnKeyListener onKeyListener) => _keyListener = onKeyListener;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;

        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => _showListener = listener;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
            OnStart();
            IsShowing = true;
            Showing.Add(this);
            Window.Attach();
            HostDisplay.RaiseShown(this);
            // The show listener and ShowEvent run at once inside Show here; Android's Dialog posts
            // them to its handler.
            _showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Here Hide detaches the window while IsShowing stays true and the dialog stays in
        /// Showing; Android's hide only makes the decor view gone.
        /// </summary>
        public void Hide() => Window.Detach();

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Showing.Remove(this);
            Window.Detach();
            OnStop();
            _dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            // The cancel listener and CancelEvent fire on each call here, even when the dialog is
            // not up; Android sends its cancel message once until the next show, through its
            // handler.
            _cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>Stand-in-only: the back key pressed while the dialog is up (key listener first, then OnBackPressed).</summary>
        public void PerformBack()
        {
            var down = new KeyEvent(KeyEventActions.Up, Keycode.Back);
            if (_keyListener != null && _keyListener.OnKey(this, Keycode.Back, down))
                return;
            if (KeyPress != null)
            {
                var args = new DialogKeyEventArgs(true, Keycode.Back, down);
                KeyPress(this, args);
                if (args.Handled)
                    return;
            }
            OnBackPressed();
        }
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
        {
            Handled = handled;
            KeyCode = keyCode;
            Event = e;
        }

        public bool Handled { get; set; }

        public Keycode KeyCode { get; }

        public KeyEvent Event { get; }
    }
}

namespace Android.Content
{
    using Android.Views;

    [Register("android/content/DialogInterface")]
    public interface IDialogInterface : IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    [Register("android/content/DialogInterface$OnClickListener")]
    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    [Register("android/content/DialogInterface$OnKeyListener")]
    public interface IDialogInterfaceOnKeyListener : IJavaObject
    {
        bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e);
    }

    [Register("android/content/DialogInterface$OnDismissListener")]
    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    [Register("android/content/DialogInterface$OnCancelListener")]
    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    [Register("android/content/DialogInterface$OnShowListener")]
    public interface IDialogInterfaceOnShowListener : IJavaObject
    {
        void OnShow(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }
}
