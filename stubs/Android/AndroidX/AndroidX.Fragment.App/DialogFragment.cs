// Stand-in for the Android host (AndroidX Fragment / AppCompat): DialogFragment, a fragment shown in its
// own dialog. Show adds it to the fragment manager (its life runs as any fragment's); its view becomes the
// dialog's content, the dialog shows when the fragment starts, and dismissing the dialog (Dismiss, back,
// cancel) calls OnDismiss once and removes the fragment.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/DialogFragment")]
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {

        private bool _dismissed = true;
        private bool _viewDestroyed;
        private int _backStackId = -1;
        private int _theme;

        public DialogFragment()
        {
        }

        public DialogFragment(int contentLayoutId) : base(contentLayoutId)
        {
        }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Dialog Dialog { get; private set; }

        /// <summary>
        /// Setting Cancelable reaches an existing dialog only when the fragment next starts;
        /// AndroidX's setCancelable applies it to the dialog at once.
        /// </summary>
        public virtual bool Cancelable { get; set; } = true;

        public virtual int Theme => _theme;

        /// <summary>
        /// ShowsDialog stays true when the fragment is added into a container view; AndroidX sets
        /// it to false in onCreate for a fragment that has a container id.
        /// </summary>
        public bool ShowsDialog { get; set; } = true;

        /// <summary>
        /// The style argument is ignored here; AndroidX also keeps it and uses it to set up the
        /// dialog's window.
        /// </summary>
        public void SetStyle(int style, int theme) => _theme = theme;

        public Dialog RequireDialog() => Dialog ?? throw new Java.Lang.IllegalStateException($"DialogFragment {this} does not have a Dialog.");

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            transaction.Add(this, tag);
            _backStackId = transaction.Commit();
            return _backStackId;
        }

        public virtual void Dismiss() => DismissInternal();

        public virtual void DismissAllowingStateLoss() => DismissInternal();

        private void DismissInternal(bool now = false, bool fromOnDismiss = false)
        {
            if (_dismissed)
                return;
            _dismissed = true;
            if (Dialog != null)
            {
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
                if (!fromOnDismiss)
                    OnDismiss(Dialog);
            }
            if (Manager == null)
                return;
            if (_backStackId >= 0)
            {
                Manager.PopBackStack(_backStackId, FragmentManager.PopBackStackInclusive);
                _backStackId = -1;
            }
            else
            {
                var transaction = Manager.BeginTransaction().Remove(this);
                if (now)
                    transaction.CommitNow();
                else
                    transaction.Commit();
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_viewDestroyed)
                DismissInternal(fromOnDismiss: true);
        }

        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            // The fragment's own inflater is returned; AndroidX returns one cloned in the dialog's
            // context once the dialog exists.
            var inflater = base.OnGetLayoutInflater(savedInstanceState);
            if (ShowsDialog && Dialog == null)
            {
                Dialog = OnCreateDialog(savedInstanceState);
                Dialog.SetCancelable(Cancelable);
                Dialog.SetOnCancelListener(this);
                Dialog.SetOnDismissListener(this);
            }
            return inflater;
        }

        internal override void PerformCreate()
        {
            _dismissed = false;
            base.PerformCreate();
        }

        internal override void PerformCreateView(ViewGroup container)
        {
            _viewDestroyed = false;
            base.PerformCreateView(container);
            if (Dialog != null && View != null)
                Dialog.SetContentView(View);
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            if (Dialog != null && !Hidden)
            {
                Dialog.SetCancelable(Cancelable);
                Dialog.Show();
            }
        }

        internal override void PerformStop()
        {
            base.PerformStop();
            Dialog?.Hide();
        }

        internal override void PerformDestroyView()
        {
            _viewDestroyed = true;
            if (Dialog != null)
            {
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
                Dialog = null;
            }
            base.PerformDestroyView();
        }
    }
}

namespace AndroidX.AppCompat.App
{
    using AndroidX.Fragment.App;

    [Register("androidx/appcompat/app/AppCompatDialog")]
    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }

        public AppCompatDialog(Context context, int theme) : base(context, theme)
        {
        }

        protected AppCompatDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/app/AppCompatDialogFragment")]
    public class AppCompatDialogFragment : DialogFragment
    {
        public AppCompatDialogFragment()
        {
        }

        public AppCompatDialogFragment(int contentLayoutId) : base(contentLayoutId)
        {
        }

        protected AppCompatDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
    }
}
