/*
 * Onboarding slides driven by an OnboardingsViewModel built from the navigation parameter. A
 * binding feeds the view-model's state and current index into ShowSlide. Swipes, the main button
 * and the close button only trigger view-model commands, and the view-model answers through
 * CloseCommand and AuthCommand, subscribed in OnCreate. Close dismisses when the fragment runs as
 * a dialog and otherwise removes it through the parent manager. OpenAuth first shows the sign-in
 * container in its auth launch state, then closes.
 */
using System;
using System.Reactive;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.AdminTool.Onboardings;
using EBind;

namespace Lanmerio.Android.Onboardings
{
    /// <summary>
    /// The onboarding slides: one slide at a time, swiped or stepped with the button; the last one
    /// finishes. It shows as a dialog from the popup queue, or as the first screen of the login
    /// activity, where finishing starts the sign-in.
    /// </summary>
    internal class OnboardingsFragment : BaseDialogFragment<OnboardingsViewModel>
    {
        protected override int LayoutId => Resource.Layout.fragment_onboardings;

        /// <summary>
        /// The view-model factory reads the typed navigation parameter from this fragment, so that
        /// parameter has to be in place when the fragment is created.
        /// </summary>
        public OnboardingsFragment(Func<OnboardingsViewModel.Parameter, OnboardingsViewModel> newViewModel)
            : base(fragment => newViewModel(fragment.RequireNavParam<OnboardingsViewModel.Parameter>())) { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed in OnCreate rather than OnViewCreated, so each fragment instance
            // subscribes once however often its view is rebuilt.
            ViewModel.CloseCommand.SafeSubscribe(Close, this);
            ViewModel.AuthCommand.SafeSubscribe(OpenAuth, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var root = view.FindViewById<View>(Resource.Id.onboardings_root);
            var closeButton = view.FindViewById<ImageView>(Resource.Id.onboardings_close_button);
            var title = view.FindViewById<TextView>(Resource.Id.onboardings_title);
            var description = view.FindViewById<TextView>(Resource.Id.onboardings_description);
            var button = view.FindViewById<Button>(Resource.Id.onboardings_button);
            var retryButton = view.FindViewById<Button>(Resource.Id.onboardings_retry_button);

            // A swipe to the left shows the next slide, to the right the previous one.
            root.SetOnTouchListener(new OnboardingGestureDetector(next =>
            {
                if (next)
                    ViewModel.NextCommand.Trigger();
                else
                    ViewModel.PrevCommand.Trigger();
            }, root));

            // ShowSlide reruns when State or CurrentOnboardingIndex changes, and the retry button
            // shows only in the Error state.
            new EBinding
            {
                () => ShowSlide(title, description, button, ViewModel.State, ViewModel.CurrentOnboardingIndex),
                () => retryButton.Visibility == Converter.BoolToVisible(ViewModel.State == OnboardingsViewModel.VisualState.Error),
                { retryButton, nameof(View.Click), () => ViewModel.ReloadCommand.Trigger() },
                { button, nameof(View.Click), OnButtonClick },
                { closeButton, nameof(View.Click), OnCloseClick }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void ShowSlide(TextView title, TextView description, Button button, OnboardingsViewModel.VisualState state, int index)
        {
            // In the error state the title and description carry the error texts and the main
            // button is hidden, so only retry remains.
            if (state == OnboardingsViewModel.VisualState.Error)
            {
                title.Text = ViewModel.ErrorTitle;
                description.Text = ViewModel.ErrorMessage;
                button.Visibility = ViewStates.Gone;
                return;
            }

            // The index is checked against the loaded list. A state other than Default, or an
            // index past the end (e.g. index 3 with three slides), blanks the texts and hides the
            // button instead of throwing.
            var hasSlide = state == OnboardingsViewModel.VisualState.Default && index >= 0 && index < ViewModel.Onboardings.Count;
            var slide = hasSlide ? ViewModel.Onboardings[index] : null;
            title.Text = slide?.Title;
            description.Text = slide?.Description;
            // An empty or missing button text falls back to the skip label, which with no slide
            // lands on a hidden button.
            button.Text = string.IsNullOrEmpty(slide?.ButtonText) ? ViewModel.SkipButtonText : slide.ButtonText;
            button.Visibility = Converter.BoolToVisible(hasSlide);
        }

        private void OnButtonClick()
        {
            // On the last slide or past it the button finishes instead of stepping: with
            // OnboardingCount 4, index 3 triggers FinishCommand and index 2 triggers NextCommand.
            if (ViewModel.CurrentOnboardingIndex >= ViewModel.OnboardingCount - 1)
                ViewModel.FinishCommand.Trigger();
            else
                ViewModel.NextCommand.Trigger();
        }

        private void OnCloseClick()
        {
            // Reports the close tap, then finishes the same way the last slide's button does.
            ViewModel.CloseButtonClick();
            ViewModel.FinishCommand.Trigger();
        }

        private void Close(Unit unit)
        {
            // Embedded as a plain fragment in the login activity, the fragment is removed by hand
            // through the parent manager.
            if (ShowsDialog)
                Dismiss();
            else
                ParentFragmentManager.BeginTransaction().Remove(this).Commit();
        }

        /// <summary>
        /// In the login activity the sign-in flow takes the place of the slides.
        /// </summary>
        private void OpenAuth(Unit unit)
        {
            // The container comes from the activity's fragment factory and is launched with the
            // Auth state under LoginActivity's parameter key.
            var fragmentManager = RequireActivity().SupportFragmentManager;
            var fragment = fragmentManager.FragmentFactory.Instantiate<ToolbarContainerFragment>();
            var bundle = new Bundle();
            bundle.PutInt(LoginActivity.LaunchStateParameter, (int)LoginActivityLaunchState.Auth);
            fragment.Arguments = bundle;
            fragment.Show(fragmentManager, nameof(ToolbarContainerFragment));
            // The sign-in container is shown first; this fragment then closes through the same
            // path CloseCommand uses.
            Close(unit);
        }
    }
}
