/*
 * Shows a developer screen where an environment is picked from a spinner, changes are saved, the
 * cache can be reset and a log screen opened. The view model drives it: its restart command
 * relaunches the app, and its state is mirrored onto the buttons through bindings that are built
 * when the view is created and disposed with the view's lifecycle.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Logs;
using Lanmerio.Common.DeveloperMenu;
using AsyncAwaitBestPractices;
using EBind;

namespace Lanmerio.Android.DeveloperMenu
{
    [Register("lanmerio.Android.DeveloperMenu.DevMenuFragment")]
    class DevMenuFragment : BaseToolbarFragment<DevMenuViewModel>
    {
        private Button _saveButton;
        private Button _resetCacheButton;
        private Spinner _environmentSpinner;

        protected override int LayoutId => Resource.Layout.dev_menu_fragment;

        protected override bool HasNavigationButton() => true;

        /// <summary>
        /// Whether saving is possible is read back from the button's Enabled flag. Setting it also
        /// swaps the text style and background, so the button looks grey whenever it is disabled.
        /// </summary>
        private bool HaveChanges
        {
            get => _saveButton.Enabled;
            set
            {
                TextViewCompat.SetTextAppearance(
                    _saveButton,
                    value ? Resource.Style.LargeSemibold_Primary : Resource.Style.LargeSemibold_LightGray);

                _saveButton.SetBackgroundResource(value ? Resource.Drawable.button_primary : Resource.Drawable.button_grayshade);

                _saveButton.Enabled = value;
            }
        }

        private bool CanResetCache
        {
            get => _resetCacheButton.Enabled;
            set
            {
                TextViewCompat.SetTextAppearance(
                    _resetCacheButton,
                    value ? Resource.Style.LargeSemibold_White : Resource.Style.LargeSemibold_LightGray);

                _resetCacheButton.SetBackgroundResource(value ? Resource.Drawable.button_white : Resource.Drawable.button_grayshade);

                _resetCacheButton.Enabled = value;
            }
        }

        public DevMenuFragment(Func<AndroidX.Fragment.App.Fragment, DevMenuViewModel> viewModel)
            : base(viewModel)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // This is subscribed in OnCreate rather than with the view, so the restart handler
            // belongs to the fragment itself and is not added again each time the view is rebuilt.
            ViewModel.RestartAppCommand.SafeSubscribe(_ => Restart(), this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ToolbarTitle = ViewModel.ScreenTitle;

            _environmentSpinner = View.FindViewById<AppCompatSpinner>(Resource.Id.devEnvironmentSpinner);
            _saveButton = View.FindViewById<Button>(Resource.Id.saveButton);
            // The logs and reset-cache controls are container layouts that each hold a button with
            // the shared id actionButton, so the lookup goes through the container first to reach
            // the right button.
            var openLogsButton = View.FindViewById<ConstraintLayout>(Resource.Id.openLogsButton).FindViewById<Button>(Resource.Id.actionButton);
            var cleanCacheButton = View.FindViewById<ConstraintLayout>(Resource.Id.resetCacheButton);
            _resetCacheButton = cleanCacheButton.FindViewById<Button>(Resource.Id.actionButton);
            var spinnerAdapter = new ArrayAdapter<string>(RequireContext(), Resource.Layout.dev_menu_spinner_item, ViewModel.EnvironmentVariants);

            _saveButton.Text = ViewModel.SaveButtonText;
            openLogsButton.Text = ViewModel.OpenLogsButtonText;
            _resetCacheButton.Text = ViewModel.ResetCacheButtonText;
            _environmentSpinner.Adapter = spinnerAdapter;
            // The spinner starts on CurrentEnvironment, an index into EnvironmentVariants, before
            // the two-way binding takes over the selection.
            _environmentSpinner.SetSelection(ViewModel.CurrentEnvironment);

            // One-way entries copy view-model state into the button properties above, while the
            // spinner position and SelectedEnvironment update each other. The click handlers start
            // the async commands without awaiting them.
            new EBinding
            {
                EqualityFlag.OneWay,
                () => HaveChanges == ViewModel.HaveChanges,
                () => CanResetCache == ViewModel.CanResetCache,
                EqualityFlag.TwoWay,
                () => _environmentSpinner.SelectedItemPosition == ViewModel.SelectedEnvironment,
                { openLogsButton, "Click", OpenLogs },
                { _saveButton, "Click", () => ViewModel.SaveChanges().SafeFireAndForget() },
                { _resetCacheButton, "Click", () => ViewModel.ResetCache().SafeFireAndForget() },
            }
            .AutoDispose(ViewLifecycleOwner);
        }

        private void OpenLogs()
        {
            // The log screen is added on top of this fragment and put on the back stack, so
            // pressing back removes it and returns here.
            ParentFragmentManager.BeginTransaction()
                .Add<LogMenuFragment>(this)
                .AddToBackStack(null)
                .Commit();
        }

        private void Restart()
        {
            var appContext = RequireContext();
            var packageManager = appContext.PackageManager;
            var appIntent = packageManager.GetLaunchIntentForPackage(appContext.PackageName);

            // NewTask together with ClearTask clears the activities in the current task and starts
            // the launch activity as a fresh root.
            appIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            appContext.StartActivity(appIntent);
        }
    }
}
