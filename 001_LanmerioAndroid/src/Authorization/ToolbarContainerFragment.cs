/*
 * Full-screen, non-cancelable bottom-sheet dialog that hosts the authorization and loyalty screens
 * in its child container, under a toolbar with a title, a back button and a close button. On first
 * creation, a "LaunchState" argument picks the first child screen. Child screens reach the toolbar
 * through IToolbarContainer. The back key and the back button share OnBackPressed, which prefers a
 * custom action set through CustomBackAction, then pops the child back stack. Back-button
 * visibility is refreshed whenever the child back stack changes.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using R = Android.Resource;
using Lanmerio.Android.LoyaltyProgram;
using AndroidX.Activity;
using Bundle = Android.OS.Bundle;
using Google.Android.Material.BottomSheet;

namespace Lanmerio.Android.Authorization;

internal class ToolbarContainerFragment : BaseBottomSheetDialogFragment, IDialogInterfaceOnKeyListener, IToolbarContainer, ISignupFragmentContainer
{
    public const string Tag = nameof(ToolbarContainerFragment);

    private View _backButton;
    private TextView _titleLabel;
    private TextView _closeButton;
    private bool _isBackButtonVisible;

    private Action<Unit>? _onBack;
    
    protected override int LayoutId => Resource.Layout.general_toolbar_container;
    public override int Theme => Resource.Style.ToolbarContainer;

    protected override bool FullScreen => true;

    /// <summary>
    /// Counts only the child manager's entries, not the activity's.
    /// </summary>
    private bool HasFragmentsInBackStack => ChildFragmentManager.BackStackEntryCount > 0;

    public string Title
    {
        get => _titleLabel.Text;
        set => _titleLabel.Text = value;
    }
    
    public string CloseButtonText
    {
        set
        {
            // A null value shows empty text. Null, empty or whitespace-only text hides the close
            // button.
            _closeButton.Text = value ?? string.Empty;
            _closeButton.Visibility = Converter.BoolToVisible(!string.IsNullOrWhiteSpace(value));
        }
    }
    
    public View CloseButton => _closeButton;

    public Toolbar Toolbar { get; set; }

    /// <summary>
    /// Reads and writes through the dialog's window, so it may only be used once the dialog exists.
    /// </summary>
    private SoftInput InputMode
    {
        get => Dialog!.Window!.Attributes!.SoftInputMode;
        set => Dialog!.Window!.SetSoftInputMode(value);
    }
    
    /// <summary>
    /// Replaces any earlier custom action. Disposing the returned handle calls Reset, which clears
    /// whatever action is current at that time, not necessarily this one.
    /// </summary>
    public IDisposable CustomBackAction(Action<Unit> action)
    {
        _onBack = action;
        return Disposable.Create(this, t =>
        {
            t.Reset();
        });
    }

    private void Reset()
    {
        _isBackButtonVisible = false;
        _onBack = null;
        CheckBackButtonVisibility();
    }

    public void SetAdjustResizeOrPan(bool resize)
    {
        InputMode = resize ? SoftInput.AdjustResize : SoftInput.AdjustPan;
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The fallback to -1, and so Auth, applies only when there are no arguments. A bundle
        // without the key makes GetInt return 0, which is cast to the enum unchanged.
        var argLaunchState = Arguments?.GetInt("LaunchState") ?? -1;
        var launchState = LoginActivityLaunchState.Auth;
        if (argLaunchState != -1)
        {
            launchState = (LoginActivityLaunchState)argLaunchState;
        }
        
        // Prevents dismissal by back or outside touch, leaving back handling to OnKey.
        this.Cancelable = false;

        // The handler is wrapped together with its unsubscribe action and is removed automatically
        // on OnDestroy.
        ChildFragmentManager.BackStackChanged += new DisposableDelegate<EventHandler>(new EventHandler((_, _) =>
        {
            OnBackStackChanged();
        }), eh => ChildFragmentManager.BackStackChanged -= eh).AutoDispose(this, Lifecycle.Event.OnDestroy);
        
        // Only on first creation. After recreation, the child manager restores its own fragments,
        // and adding again would stack duplicates.
        if (savedInstanceState == null)
        {
            switch (launchState)
            {
                case LoginActivityLaunchState.Auth:
                    ChildFragmentManager.Replace<AuthOrRegisterFragment>(
                            Resource.Id.container,
                            new AuthOrRegisterViewModel.Parameter(AuthOrRegisterViewModel.VisualState.Default).ToNavBundle())
                        .Commit();
                    break;
                case LoginActivityLaunchState.LoyaltyRolloutCardOptions:
                    ChildFragmentManager.Replace<LoyaltyRolloutCardOptionsFragment>(
                            Resource.Id.container,
                            new SignUpViewModel.Parameter(false, false).ToNavBundle())
                        .Commit();
                    break;
                case LoginActivityLaunchState.LoyaltyCardBlocked:
                    ChildFragmentManager.Replace<LoyaltyCardBlockedFragment>(Resource.Id.container)
                        .Commit();
                    break;
                // Any other launch state leaves the container empty.
                default:
                    break;
            }
        }
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        Toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
        _titleLabel = view.FindViewById<TextView>(Resource.Id.title);
        _backButton = view.FindViewById<View>(Resource.Id.back);
        _closeButton = view.FindViewById<TextView>(Resource.Id.closeButton);
        
        CheckBackButtonVisibility();

        var bindings = new EBinding
        {
            { _backButton, nameof(View.Click), OnBackPressed },
            { _closeButton, nameof(View.Click), NavigateToStart }
        };

        bindings.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();
        
        // Clears the view references after the view is gone. Title and CloseButtonText must not be
        // used until OnViewCreated runs again.
        _titleLabel = null;
        _backButton = null;
        _closeButton = null;
    }

    public void OnBackStackChanged()
    {
        CheckBackButtonVisibility();
    }

    public bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e)
    {
        // Handles only the key-up event, so one press acts once. A false result falls back to the
        // dialog's own back handling, which Cancelable = false keeps from dismissing it.
        return keyCode == Keycode.Back && e.Action == KeyEventActions.Up && OnBackPressed();
    }

    /// <summary>
    /// Order matters: a custom action wins even when the child back stack has entries. Returns
    /// false only when there is neither a custom action nor anything to pop.
    /// </summary>
    private bool OnBackPressed()
    {
        if (_onBack != null)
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

    /// <summary>
    /// Whatever the launch state was, closing clears the whole child back stack and restarts at
    /// AuthOrRegisterFragment in its Default state.
    /// </summary>
    private void NavigateToStart()
    {
        ChildFragmentManager.PopBackStack(null, (int)FragmentManager.PopBackStackInclusive);
        ChildFragmentManager.Replace<AuthOrRegisterFragment>(Resource.Id.container, new AuthOrRegisterViewModel.Parameter(AuthOrRegisterViewModel.VisualState.Default).ToNavBundle()).Commit();
    }

    private void CheckBackButtonVisibility()
    {
        // Visible when the child back stack is non-empty or the flag is set.
        _backButton.Visibility = Converter.BoolToVisible(HasFragmentsInBackStack || _isBackButtonVisible);
    }

    public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        // The cast assumes the base class creates a BottomSheetDialog.
        var dialog = (BottomSheetDialog)base.OnCreateDialog(savedInstanceState);
        dialog.SetOnKeyListener(this);
        // Touch outside no longer cancels the sheet, in line with Cancelable = false.
        dialog.SetCanceledOnTouchOutside(false);
        return dialog;
    }
    
    public override void OnShow(IDialogInterface dialog)
    {
        base.OnShow(dialog);
        // Attaches a LockableBottomSheetCallback to the sheet's behavior whenever the dialog is
        // shown.
        Behavior.AddBottomSheetCallback(new Common.LockableBottomSheetCallback(Behavior));
    }
}
