/*
 * Single-task, portrait activity that hosts the safe-entrance flow. It reads which page to show
 * from its start intent and places the matching fragment into contentFrame over the splash layout.
 * Fragments end the flow through ISafeEntranceFlowHandler, which opens MainActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.SafeEntrance;

[Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
internal class SafeEntranceContainerActivity : BaseActivity, ISafeEntranceFlowHandler
{
    /// <summary>
    /// GetStartSafeEntranceIntet writes both keys, and OnCreate reads the navigation key back, so
    /// the two must stay in step.
    /// </summary>
    private const string navKey = "SECANavKey";
    private const string navTransientKey = "SECATransientKey";
    private SafeEntranceParameter _navParameter;
    
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.splash_page);
        
        // Without extras the value is 0. A value that matches neither case leaves only the splash
        // layout on screen.
        _navParameter = (SafeEntranceParameter) (Intent.Extras?.GetInt(navKey) ?? 0);

        switch (_navParameter)
        {
            case SafeEntranceParameter.SafeEntrancePrompt:
                NavigateToFragment<AskForExtraSafeFragment>();
                break;
            case SafeEntranceParameter.EnterPinCodePage:
                NavigateToFragment<EnterPinCodeFragment>();
                break;
        }
    }

    public static Intent GetStartSafeEntranceIntet(Context context, SafeEntranceParameter safeEntranceParameter, bool isTransient)
    {
        var intent = new Intent(context, typeof(SafeEntranceContainerActivity));
        var bundle = new Bundle();
        bundle.PutInt(navKey, (int)safeEntranceParameter);
        bundle.PutBoolean(navTransientKey, isTransient);
        intent.PutExtras(bundle);
        
        return intent;
    }

    /// <summary>
    /// Each navigation replaces whatever fills contentFrame and records the change on the back
    /// stack.
    /// </summary>
    private void NavigateToFragment<T>() where T : AndroidX.Fragment.App.Fragment
    {
        SupportFragmentManager
            .Replace<T>(Resource.Id.contentFrame, null)
            .AddToBackStack(null)
            .Commit();
    }

    void ISafeEntranceFlowHandler.Handle()
    {
        StartActivity(typeof(MainActivity));
        // Finishing removes this activity, so pressing back from MainActivity does not return to
        // the prompt or PIN page.
        Finish();
    }
}
