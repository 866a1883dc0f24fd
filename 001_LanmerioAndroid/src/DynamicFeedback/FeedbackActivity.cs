/*
 * Opens the dynamic feedback screen in its own portrait activity that is launched in single-task
 * mode. On creation it sets the layout, adds an ActivityCallbackResponder from the DI container as
 * a lifecycle observer, and requests a light navigation bar on newer Android versions. It then
 * places a DynamicFeedbackFragment in the container, with a parameter chosen from the "ForCase"
 * intent extra.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Core.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.DynamicFeedback;
using DryIoc;

namespace Lanmerio.Android.DynamicFeedback
{
    [Activity(
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTask,
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan
    )]
    class FeedbackActivity : BaseActivity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_dynamic_feedback);

            // The observer is added before the fragment is committed, so it is already observing
            // when the feedback fragment starts.
            Lifecycle.AddObserver(DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ActivityCallbackResponder>());

            TryToSetLightTheme();

            var args = Intent?.Extras;

            // A missing extras bundle or missing key is read as 0, and any value other than
            // Chatbot falls through to the general feedback page.
            if (args != null && args.GetInt("ForCase") == (int)ForCase.Chatbot)
            {
                // The chatbot case starts at the main page and records ForCase.Chatbot, which
                // makes the fragment's back action pop back to the chat rather than finish.
                var chatforCaseParameter = new DynamicFeedbackViewModel.Parameter(
                    FeedbackState.MAINPAGE,
                    ForCase.Chatbot
                );

                GoToFeedback(chatforCaseParameter);
            }
            else
            {
                var fmasterParameter = new DynamicFeedbackViewModel.Parameter(
                    FeedbackState.FEEDBACKPAGE
                );

                GoToFeedback(fmasterParameter);
            }
        }

        void GoToFeedback(DynamicFeedbackViewModel.Parameter parameter)
        {
            // Replace, not add, so a recreated activity ends up with one feedback fragment in the
            // container instead of two stacked copies.
            SupportFragmentManager
                .Replace<DynamicFeedbackFragment>(Resource.Id.dynamic_feedback_container, parameter.ToNavBundle())
                .Commit();
        }

        void TryToSetLightTheme()
        {
            // The light navigation bar flag exists only from API 26; on older versions the bar is
            // left as it is.
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                int flags = (int)Window.DecorView.SystemUiVisibility;
                // The flag is ORed into the current flags, so the other system UI flags that are
                // already set stay in place.
                flags |= (int)SystemUiFlags.LightNavigationBar;
                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
            }
        }
    }
}
