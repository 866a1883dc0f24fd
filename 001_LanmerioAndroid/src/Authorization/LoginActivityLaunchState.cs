using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Lanmerio.Android.Analytics.Analytics;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.PersonalCabinet.Authorization.Onboarding;
using Lanmerio.Common.PersonalCabinet.Authorization.Registration;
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
    LoyaltyCardBlocked
}
