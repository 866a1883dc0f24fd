/*
 * Shows a static "already registered" screen whose texts come from its view model, and turns the
 * view model's navigation commands into fragment transactions. The view model is built by the
 * injected factory from the navigation parameter this fragment was opened with. Command
 * subscriptions are made once per fragment in OnCreate. Per-view bindings are made in
 * OnViewCreated and disposed with the view lifecycle.
 */
using System;
using System.Linq.Expressions;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;

namespace Lanmerio.Android.Authorization
{
    class AlreadyRegisteredFragment : BaseFragment<AlreadyRegisteredViewModel>
    {
        protected override int LayoutId => Resource.Layout.AlreadyRegisteredFragment;

        /// <summary>
        /// RequireNavParam reads the parameter when the base class creates the view model, so
        /// opening this fragment without that navigation parameter fails at that point.
        /// </summary>
        public AlreadyRegisteredFragment(Func<AlreadyRegisteredViewModel.Parameter, AlreadyRegisteredViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<AlreadyRegisteredViewModel.Parameter>()))
        {
        }

        public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            ViewModel.OpenCardRolloutCommand.SafeSubscribe(OpenCardRollout, this);
            ViewModel.OpenCardBlockedCommand.SafeSubscribe(OpenCardBlocked, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);


            // The parent fragment must implement IToolbarContainer; otherwise this cast throws.
            var toolbarContainer = (IToolbarContainer)RequireParentFragment();

            var headerTextView = view.FindViewById<TextView>(Resource.Id.header_textView);
            var descriptionTextView = view.FindViewById<TextView>(Resource.Id.description_textView);
            var loginBtn = view.FindViewById<Button>(Resource.Id.auth_button);
            var mainViewGroup = view.FindViewById<ConstraintLayout>(Resource.Id.mainViewGroup);

            var progressView = view.FindViewById<FrameLayout>(Resource.Id.progressView);

            // Starts in Normal, where the toolbar and main content are shown. Progress shows only
            // the progress overlay, so the toolbar is hidden while loading.
            var switcher = new VisibilitySwitch.VisibilitySwitch<AlreadyRegisteredViewModel.VisualState>(AlreadyRegisteredViewModel.VisualState.Normal)
            {
                { AlreadyRegisteredViewModel.VisualState.Normal, toolbarContainer.Toolbar, mainViewGroup },
                { AlreadyRegisteredViewModel.VisualState.Progress, progressView }
            };

            toolbarContainer.Title = ViewModel.Title;

            headerTextView.Text = ViewModel.Header;
            descriptionTextView.Text = ViewModel.Description;
            loginBtn.Text = ViewModel.LoginAccountButton;

            var binding = new EBinding();
            // Re-runs whenever ViewModel.State changes, keeping the visible views in step with the
            // state.
            binding.Add(() => switcher.SwitchState(ViewModel.State));
            binding.Add(loginBtn, "Click", ViewModel.LoginClicked);
            // Tied to ViewLifecycleOwner rather than the fragment, so a recreated view gets fresh
            // bindings without leaking old ones.
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        void OpenCardRollout(SignUpViewModel.Parameter parameter)
        {
            // A null name with PopBackStackInclusive pops every entry, so the user cannot navigate
            // back to the authorization flow.
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);

            ParentFragmentManager
                .BeginTransaction()
                .Replace<LoyaltyRolloutCardOptionsFragment>(this, parameter.ToNavBundle())
                .CommitAllowingStateLoss();
        }

        void OpenCardBlocked(System.Reactive.Unit unit)
        {
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);

            ParentFragmentManager
                .BeginTransaction()
                .Replace<LoyaltyCardBlockedFragment>(this)
                .CommitAllowingStateLoss();
        }
    }
}
