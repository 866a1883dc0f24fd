/*
 * Hosts a full-screen bottom sheet that loads LoyaltyRolloutCardOptionsFragment into its child
 * container and gives it a toolbar with a title, a back button and a close button. The back
 * button's visibility is recomputed from two sources: whether the child fragment manager's back
 * stack is non-empty, and whether a caller has registered a custom back action through
 * CustomBackAction. The Back key is routed through OnBackPressed, which prefers the custom action,
 * then pops the child back stack. The dialog cannot be cancelled by the user, so it closes only
 * via the back or close buttons or SetResult.
 */
using System;
using System.Reactive;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Authorization;
using Lanmerio.Common.PersonalCabinet.Authorization;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Google.Android.Material.BottomSheet;
using BottomSheetBehavior = Google.Android.Material.BottomSheet.BottomSheetBehavior;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
namespace Lanmerio.Android.LoyaltyProgram;

public class LoyaltyRolloutCardOptionsDialogFragment :
    BaseBottomSheetDialogFragment,
    IToolbarContainer,
    IDialogInterfaceOnKeyListener
{
    private View _backButton;

    public string Title
    {
        get
        {
            return _titleLabel.Text;
        }
        set
        {
            _titleLabel.Text = value;
        }
    }

    public string CloseButtonText
    {
        set
        {
            _closeButton.Text = value ?? string.Empty;
            // Whitespace-only text hides the button as well as empty or null text, e.g. "  " gives
            // an empty-looking label that is not shown.
            _closeButton.Visibility = Converter.BoolToVisible(!string.IsNullOrWhiteSpace(value));
        }
    }

    public View CloseButton
    {
        get
        {
            return _closeButton;
        }
    }

    private TextView _titleLabel;

    private TextView _closeButton;

    public Toolbar Toolbar { get; set; }

    private bool HasFragmentsInBackStack
    {
        get
        {
            return ChildFragmentManager.BackStackEntryCount > 0;
        }
    }

    public override int Theme
    {
        get
        {
            return Resource.Style.Theme_Lanmerio_BottomSheetDialog_FullScreen;
        }
    }

    protected override bool FullScreen
    {
        get
        {
            return true;
        }
    }

    private bool _isBackButtonVisible;

    private Action<Unit> _onBack;

    /// <summary>
    /// Only one custom action is held at a time: a second call replaces the first, and disposing
    /// either returned handle clears whatever action is current.
    /// </summary>
    public IDisposable CustomBackAction(Action<Unit> action)
    {
        _isBackButtonVisible = true;
        _onBack = action;
        // Reads _backButton, so this must run after OnViewCreated has assigned it.
        OnBackStackChanged();
        return System.Reactive.Disposables.Disposable.Create(this, _ =>
        {
            _.Reset();
        });
    }

    private void Reset()
    {
        _isBackButtonVisible = false;
        _onBack = null;
        OnBackStackChanged();
    }

    public void SetAdjustResizeOrPan(bool resize)
    {
    }

    protected override int LayoutId
    {
        get
        {
            return Resource.Layout.fragment_loyalty_rollout_card_options;
        }
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Together with SetCanceledOnTouchOutside(false) in OnCreateDialog, this keeps outside
        // touches from closing the sheet.
        Cancelable = false;
        // The handler is unsubscribed automatically at OnDestroy, so back stack changes after that
        // no longer touch the view.
        ChildFragmentManager.BackStackChanged += new EBind.DisposableDelegate<EventHandler>((object o, EventArgs e) =>
        {
            OnBackStackChanged();
        }, (eh) =>
        {
            ChildFragmentManager.BackStackChanged -= eh;
        }).AutoDispose(this, Lifecycle.Event.OnDestroy);
        // On recreation the child fragment manager restores its own fragment, so adding it again
        // would create a duplicate.
        if (savedInstanceState is null)
        {
            var p = new SignUpViewModel.Parameter(false)
            {
                ReattachType = LoyaltyCardReattachType.CREATE
            };
            ChildFragmentManager.Replace<LoyaltyRolloutCardOptionsFragment>(Resource.Id.authorizationContainerView, p.ToNavBundle()).Commit();
        }
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        Toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
        _titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
        _backButton = view.FindViewById<View>(Resource.Id.backButton);
        _closeButton = view.FindViewById<TextView>(Resource.Id.closeButton);
        _closeButton.Text = "Закрыть";
        new EBind.EBinding
        {
            {
                _backButton,
                nameof(View.Click),
                NavigateToStart
            }, {
                _closeButton,
                nameof(View.Click),
                NavigateToStart
            }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    public bool OnKey(IDialogInterface? dialog, [GeneratedEnum] Keycode keyCode, KeyEvent? e)
    {
        return keyCode == Keycode.Back && OnBackPressed();
    }

    /// <summary>
    /// Returning true consumes the key; returning false when there is no custom action and nothing
    /// to pop leaves the event unhandled here.
    /// </summary>
    private bool OnBackPressed()
    {
        if (_onBack is not null)
        {
            _onBack(Unit.Default);
            return true;
        }
        if (!HasFragmentsInBackStack)
        {
            return false;
        }
        ChildFragmentManager.PopBackStack();
        return true;
    }

    private void NavigateToStart()
    {
        Dismiss();
    }

    public void SetResult(string result)
    {
        // The dialog is dismissed before the result is handed back through ReturnResult.
        Dismiss();
        this.ReturnResult(result);
    }

    public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        BottomSheetDialog dialog = (BottomSheetDialog)base.OnCreateDialog(savedInstanceState);
        dialog.SetCanceledOnTouchOutside(false);
        return dialog;
    }

    public override void OnShow(IDialogInterface dialog)
    {
        base.OnShow(dialog);
        // A new callback is added every time the dialog is shown, built around the current
        // Behavior.
        Behavior.AddBottomSheetCallback(new Common.LockableBottomSheetCallback(Behavior));
    }

    public void OnBackStackChanged()
    {
        // For example, an empty child back stack with an active custom action still shows the
        // button.
        _backButton.Visibility = Converter.BoolToVisible(HasFragmentsInBackStack || _isBackButtonVisible);
    }
}
