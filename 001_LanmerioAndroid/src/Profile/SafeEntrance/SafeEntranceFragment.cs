/*
 * Settings screen with two switches, one for entering the app with a PIN code and one for entering
 * with biometry. OnCreate subscribes to the view model: its navigation command opens the PIN
 * creation screen, and changes to IsPinCodeCreated or IsBiometryCreated set the matching switch on
 * the main thread. OnViewCreated binds the titles, the visibility of the change-PIN and biometry
 * rows, and the change-PIN click. OnResume syncs both switches with the view model, then forwards
 * user toggles to it until the next pause.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using EBind;
using AndroidX.Lifecycle;
using System.Reactive.Linq;
using Lanmerio.Android.Base;
using Fragment = AndroidX.Fragment.App.Fragment;
using Lanmerio.Android.Controls;
using Lanmerio.Android.SafeEntrance;
using System;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using AndroidX.AppCompat.Widget;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile;
using AsyncAwaitBestPractices;

namespace Lanmerio.Android.Profile.SafeEntrance;

internal class SafeEntranceFragment : BaseToolbarFragment<SafeEntranceViewModel>
{
    private readonly AndroidX.Fragment.App.FragmentFactory _fragmentFactory;

    /// <summary>
    /// Assigned in OnViewCreated and read by the view-model observers, OnResume and the Set*Checked
    /// methods.
    /// </summary>
    private SwitchCompat _safeEntranceSwitch;
    private SwitchCompat _biometrySwitch;

    public SafeEntranceFragment(
        Func<Fragment, SafeEntranceViewModel> newViewModel,
        AndroidX.Fragment.App.FragmentFactory fragmentFactory) : base(newViewModel)
    {
        _fragmentFactory = fragmentFactory;
    }

    protected override int LayoutId => Resource.Layout.fragment_safe_entrance;

    protected override bool HasNavigationButton() => true;

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Each signal from the command pushes the PIN creation screen.
        ViewModel.NavigateToCreateBiometryCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => 
            {
                NavigateToCreatePin();
                return;
            })
            .AutoDispose(this);

        // StartWith emits the current value at once, so the switch is synced on subscription and
        // again on every later change. The emitted value is ignored because SetPinChecked rereads
        // the property.
        ViewModel
            .OnPropertyChanges(x => x.IsPinCodeCreated)
            .StartWith(ViewModel.IsPinCodeCreated)
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => 
            {
                SetPinChecked();
                return;
            })
            .AutoDispose(this);

        // Same pattern as the PIN switch, driven by IsBiometryCreated.
        ViewModel
            .OnPropertyChanges(x => x.IsBiometryCreated)
            .StartWith(ViewModel.IsBiometryCreated)
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => 
            {
                SetBiometryChecked();
                return;
            })
            .AutoDispose(this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var safeEntranceTitle = view.FindViewById<TextView>(Resource.Id.text_safe_entrance_title);
        var biometryTitle = view.FindViewById<TextView>(Resource.Id.text_biometry_title);
        _safeEntranceSwitch = view.FindViewById<SwitchCompat>(Resource.Id.switcher_safe_entrance);
        _biometrySwitch = view.FindViewById<SwitchCompat>(Resource.Id.switcher_biometry);
        var safeEntranceChangePinContainer = view.FindViewById<LinearLayout>(Resource.Id.container_safe_entrance_change_pincode);
        var biometryContainer = view.FindViewById<LinearLayout>(Resource.Id.container_biometry);
        var changePinNavigationCell = view.FindViewById<NavigationCellView>(Resource.Id.navigation_cell_change_pin);

        var binding = new EBinding();

        binding.Add(() => ToolbarTitle == ViewModel.Title);
        binding.Add(() => safeEntranceTitle.Text == ViewModel.SafeEntranceText);
        binding.Add(() => biometryTitle.Text == ViewModel.BiometrySafeEntrance);
        binding.Add(() => changePinNavigationCell.Text == ViewModel.ChangePinCodeText);

        // The change-PIN row appears only when a PIN exists. The biometry row appears only when
        // IsBiometryEnabledOnDevice is true.
        binding.Add(() => safeEntranceChangePinContainer.SetVisibility(ViewModel.IsPinCodeCreated));
        binding.Add(() => biometryContainer.SetVisibility(ViewModel.IsBiometryEnabledOnDevice));
        
        binding.Add(changePinNavigationCell, nameof(changePinNavigationCell.Click), ViewModel.OnNavigateToUpdatePinCodeClick);

        // The bindings are disposed with the view's lifecycle, so each recreated view gets its own
        // fresh set.
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    public override void OnResume()
    {
        base.OnResume();

        // The switch is synced before its change subscription exists. The subscription is disposed
        // on pause, so each resume holds exactly one live subscription per switch.
        _safeEntranceSwitch.Checked = ViewModel.IsPinCodeCreated;
        _safeEntranceSwitch
            .RxValueChanged()
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(e => 
            {
                var isChecked = e.EventArgs.IsChecked;
                ViewModel.ToggleSafeEntrance(isChecked);
                return;
            })
            .AutoDispose(this, Lifecycle.Event.OnPause);

        _biometrySwitch.Checked = ViewModel.IsBiometryCreated;
        _biometrySwitch
            .RxValueChanged()
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(e => 
            {
                var isChecked = e.EventArgs.IsChecked;
                // The toggle is asynchronous, and SafeFireAndForget starts it without awaiting, so
                // the handler returns immediately.
                ViewModel.ToggleEnterWithBiometry(isChecked).SafeFireAndForget();
                return;
            })
            .AutoDispose(this, Lifecycle.Event.OnPause);
    }

    /// <summary>
    /// Reads the property at call time instead of taking a value from the observable.
    /// </summary>
    private void SetPinChecked()
    {
        var isPinCodeCreated = ViewModel.IsPinCodeCreated;
        _safeEntranceSwitch.Checked = isPinCodeCreated;
    }

    private void SetBiometryChecked()
    {
        var isBiometryCreated = ViewModel.IsBiometryCreated;
        _biometrySwitch.Checked = isBiometryCreated;
    }

    /// <summary>
    /// Replaces the content of the main container and adds an unnamed back-stack entry, so Back
    /// returns to this screen.
    /// </summary>
    private void NavigateToCreatePin()
    {
        Activity.SupportFragmentManager
            .Replace<CreatePinCodeFragment>(Resource.Id.main_container, CreatePinCodeFragment.GetProfileBundle())
            .AddToBackStack(null)
            .Commit();
    }

}
