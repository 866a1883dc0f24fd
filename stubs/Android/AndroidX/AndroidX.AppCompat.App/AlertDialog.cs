// Stand-in for the Android host (AndroidX AppCompat): AlertDialog and its Builder. The dialog keeps its
// title, message and buttons; a button (GetButton) is a Button whose click runs the handler given for it
// and dismisses the dialog, as on the device.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AlertDialog")]
    public class AlertDialog : AppCompatDialog
    {
        private readonly Button[] _buttons = new Button[3];
        private readonly LinearLayout _content;

        protected AlertDialog(Context context) : this(context, 0)
        {
        }

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            _content = new LinearLayout(context) { Orientation = Orientation.Vertical };
            TitleView = new TextView(context) { Id = Android.Resource.Id.Title };
            MessageView = new TextView(context) { Id = Android.Resource.Id.Message };
            _content.AddView(TitleView);
            _content.AddView(MessageView);
            SetContentView(_content);
        }

        internal TextView TitleView { get; }

        internal TextView MessageView { get; }

        /// <summary>Stand-in-only: the title shown.</summary>
        public string Title => TitleView.Text;

        /// <summary>Stand-in-only: the message shown.</summary>
        public string Message => MessageView.Text;

        public void SetMessage(string message) => MessageView.Text = message;

        public override void SetTitle(Java.Lang.ICharSequence title) => TitleView.TextFormatted = title;

        public void SetTitle(string title) => TitleView.Text = title;

        public void SetView(View view) => _content.AddView(view);

        /// <summary>
        /// Buttons exist here as soon as Create runs, so this works before Show. On a device,
        /// getButton gives null until the dialog has been shown.
        /// </summary>
        public Button GetButton(int whichButton)
        {
            var index = -whichButton - 1;
            return index >= 0 && index < 3 ? _buttons[index] : null;
        }

        internal void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text, Id = which == DialogButtonType.Positive ? Android.Resource.Id.Button1 : which == DialogButtonType.Negative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3 };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs((int)which));
                Dismiss();
            };
            _buttons[-(int)which - 1] = button;
            _content.AddView(button);
        }

        [Register("androidx/appcompat/app/AlertDialog$Builder")]
        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly int _theme;
            private string _title;
            private string _message;
            private View _view;
            private bool _cancelable = true;
            private readonly (string text, EventHandler<DialogClickEventArgs> handler)?[] _buttons = new (string, EventHandler<DialogClickEventArgs>)?[3];
            private IDialogInterfaceOnDismissListener _dismissListener;
            private IDialogInterfaceOnCancelListener _cancelListener;

            public Builder(Context context) : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                _context = context;
                _theme = themeResId;
            }

            public Context Context => _context;

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetTitle(int titleId) => SetTitle(_context.GetString(titleId));

            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(_context.GetString(messageId));

            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());

            public Builder SetView(View view)
            {
                _view = view;
                return this;
            }

            /// <summary>
            /// This stub inflates the layout once, at this call, with no parent, so every Create
            /// reuses the same view. AndroidX's builder keeps the layout id and inflates a fresh
            /// view into the dialog's panel at each create.
            /// </summary>
            public Builder SetView(int layoutResId) => SetView(LayoutInflater.From(_context).Inflate(layoutResId, null));

            public Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, _context.GetString(textId), handler);

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, text, Wrap(listener));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, _context.GetString(textId), handler);

            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, text, Wrap(listener));

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                _dismissListener = listener;
                return this;
            }

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
            {
                _cancelListener = listener;
                return this;
            }

            private Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons[-(int)which - 1] = (text, handler);
                return this;
            }

            private static EventHandler<DialogClickEventArgs> Wrap(IDialogInterfaceOnClickListener listener) =>
                listener == null ? null : (s, e) => listener.OnClick((IDialogInterface)s, e.Which);

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context, _theme);
                if (_title != null)
                    dialog.SetTitle(_title);
                if (_message != null)
                    dialog.SetMessage(_message);
                if (_view != null)
                    dialog.SetView(_view);
                for (var i = 0; i < 3; i++)
                {
                    if (_buttons[i] is { } button)
                        dialog.SetButton((DialogButtonType)(-i - 1), button.text, button.handler);
                }
                // AndroidX's Builder.create also makes a cancelable dialog cancel on a touch
                // outside it; this stub does not.
                dialog.SetCancelable(_cancelable);
                dialog.SetOnDismissListener(_dismissListener);
                dialog.SetOnCancelListener(_cancelListener);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
