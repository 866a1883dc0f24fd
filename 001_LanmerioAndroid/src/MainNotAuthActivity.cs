/*
 * Activity that inflates the ActivityMainNotAuth layout, attaches the resolved
 * ActivityCallbackResponder to its lifecycle, and then requests a light status bar. It is locked
 * to portrait and runs as a single task.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Transitions;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Common;
using Lanmerio.Common.DependencyInjection;
using DryIoc;
using Android.Locations;

namespace Lanmerio.Android;

[Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustPan)]
internal class MainNotAuthActivity : BaseActivity
{
    /// <summary>
    /// base.OnCreate must run before SetContentView; the observer is added only after the layout
    /// exists.
    /// </summary>
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.ActivityMainNotAuth);

        Lifecycle.AddObserver(DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ActivityCallbackResponder>());

        TryToSetLightTheme();
    }

    /// <summary>
    /// Установка светлой темы.
    /// </summary>
    private void TryToSetLightTheme()
    {
        // On versions below O nothing changes and the status bar keeps its default style.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            var uiOptions = (int)Window.DecorView.SystemUiVisibility;
            // OR-ing adds the light status bar flag while keeping every flag that was already set.
            uiOptions |= (int)StatusBarVisibility.LightStatusBar;
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;
        }
    }
}
