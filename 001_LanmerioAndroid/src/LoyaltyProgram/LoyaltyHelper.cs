/*
 * Static helpers that open pages of the loyalty container activity, or leave the current activity
 * and select a tab in the main activity. To select a tab, the helper subscribes to
 * Platform.ActivityStateChanged, finishes the current activity, and selects the tab when a
 * MainActivity reports Resumed. After that it removes its own handler.
 */
using Android.App;
using Android.Content;
using Google.Android.Material.BottomNavigation;
using Microsoft.Maui.ApplicationModel;
using System;

namespace Lanmerio.Android.LoyaltyProgram
{
    public static class LoyaltyHelper
    {
        public static void OpenLoyaltyStepOnePage(Activity context, Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers.LoyaltyStepOneViewModel.Parameter p)
        {
            var intent = LoyaltyProgramContainerActivity.GetLoyaltyStepOnePageIntent(context, p);
            context.StartActivity(intent);
        }

        public static void OpenLoyaltyStepTwoPage(Activity context)
        {
            var intent = LoyaltyProgramContainerActivity.GetLoyaltyStepTwoPageIntent(context);
            context.StartActivity(intent);
        }

        public static void GoToProfile(Activity activity)
        {
            GoToTab(activity, Resource.Id.profile_tabbar_item);
        }

        public static void GoToHome(Activity activity)
        {
            GoToTab(activity, Resource.Id.home_tabbar_item);
        }

        private static void GoToTab(Activity activity, int tab)
        {
            // Declared null first so the lambda can refer to itself and unsubscribe.
            EventHandler<ActivityStateChangedEventArgs>? handler = null;
            handler = (_, e) =>
            {
                // State changes of other activities, and states other than Resumed, are ignored,
                // so the handler stays subscribed until a MainActivity resumes.
                if (e.Activity is MainActivity mainActivity && e.State == ActivityState.Resumed)
                {
                    GoToProfile(mainActivity, tab);
                    Platform.ActivityStateChanged -= handler;
                }
            };
            // Subscribing before Finish means the resume that follows cannot be missed.
            Platform.ActivityStateChanged += handler;
            activity.Finish();
        }

        private static void GoToProfile(MainActivity activity, int tab)
        {
            var bottomNavigationView = activity.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
            // Without the tab bar view, nothing is selected.
            if (bottomNavigationView is null)
            {
                return;
            }
            bottomNavigationView.SelectedItemId = tab;
            bottomNavigationView.SelectedItemId = tab;
        }
    }
}
