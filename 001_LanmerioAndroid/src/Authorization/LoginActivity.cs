/*
 * Hosts the login flow in a single-instance, portrait activity. If the start activity has not run
 * yet, the incoming intent is redirected there and the task is finished. Otherwise the activity
 * resolves the login manager and watches fragments for the scanner. On first creation it reads the
 * launch state extra and shows either the onboarding fragment or a toolbar container fragment.
 * GetLaunchIntent writes that extra, and ProceedSuccessfulLogin hands off to the login manager and
 * finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Lanmerio.Android.Authorization.Managers;
using Lanmerio.Android.Base;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Onboardings;
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using DryIoc;

namespace Lanmerio.Android.Authorization;

[Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance, WindowSoftInputMode = SoftInput.AdjustPan)]
class LoginActivity : BaseActivity
{
    /// <summary>
    /// The same key is used for the intent extra in GetLaunchIntent and OnCreate, and for the
    /// fragment's argument bundle.
    /// </summary>
    public const string LaunchStateParameter = "LaunchState";

    LoginManager _loginManager;

    protected override int? LayoutId => Resource.Layout.loginActivity;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // SetClass keeps the current intent's extras, such as the launch state, when it is sent to
        // StartActivity. The early return skips all further setup, so _loginManager stays
        // unassigned.
        if (!Lanmerio.Android.StartActivity.WasLaunched)
        {
            var intentForStart = Intent?.SetClass(ApplicationContext, typeof(StartActivity)) ?? new Intent(this, typeof(StartActivity));
            FinishAffinity();
            StartActivity(intentForStart);
            return;
        }

        // The resolved interface is cast to the concrete LoginManager, and the ! only silences the
        // nullability check.
        _loginManager = (DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ILoginManager>() as LoginManager)!;

        // recursive: true makes the callbacks fire for nested child fragments too.
        SupportFragmentManager.RegisterFragmentLifecycleCallbacks(new ScannerFragmentListener(), recursive: true);

        // After recreation the fragment manager restores the existing fragments, so they are added
        // only once.
        if (savedInstanceState == null)
        {
            // A missing extra falls back to Auth, and any value other than Onboarding takes the
            // sign-in branch.
            var launchState = (LoginActivityLaunchState)(Intent ?? new()).GetIntExtra(LaunchStateParameter, (int)LoginActivityLaunchState.Auth);
            
            if (launchState == LoginActivityLaunchState.Onboarding)
            {
                SupportFragmentManager
                    .Replace<OnboardingsFragment>(
                        Resource.Id.contentFrameLayout,
                        new OnboardingsViewModel.Parameter(OnboardingPositionType.Login).ToNavBundle())
                    .Commit();
            }
            else
            {
                // The container is shown as a dialog fragment with a tag, and it receives the
                // launch state under the same key.
                var fragment = SupportFragmentManager.FragmentFactory.Instantiate<ToolbarContainerFragment>();
                var bundle = new Bundle();
                bundle.PutInt(LaunchStateParameter, (int)launchState);
                fragment.Arguments = bundle;
                fragment.Show(SupportFragmentManager, "ToolbarContainerFragment");
            }
        }
    }

    /// <summary>
    /// The empty override makes the back button do nothing on this screen.
    /// </summary>
    public override void OnBackPressed() { }

    /// <summary>
    /// This depends on OnCreate having passed the redirect, because only then is _loginManager
    /// assigned.
    /// </summary>
    public void ProceedSuccessfulLogin()
    {
        _loginManager.ProceedSuccessfulLogin();
        Finish();
    }

    /// <summary>
    /// For example, passing Onboarding stores its int value, and OnCreate then shows
    /// OnboardingsFragment.
    /// </summary>
    public static Intent GetLaunchIntent(Context context, LoginActivityLaunchState state)
    {
        var intent = new Intent(context, typeof(LoginActivity));
        intent.PutExtra(LaunchStateParameter, (int)state);

        return intent;
    }
}
