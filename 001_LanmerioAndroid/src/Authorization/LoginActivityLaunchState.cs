using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.PersonalCabinet.Authorization;
using FragmentTransactionExtensions = Lanmerio.Android.Base.FragmentTransactionExtensions;

namespace Lanmerio.Android.Authorization;

/// <summary>
/// Which flow the login activity starts with.
/// </summary>
internal enum LoginActivityLaunchState
{
    Auth,
    Onboarding,
    LoyaltyRolloutCardOptions,
    LoyaltyCardBlocked,
    // LoginManager's names for the first start: with onboardings shown, or straight to sign-in.
    FirstTime = Onboarding,
    SkipOnboarding = Auth
}
