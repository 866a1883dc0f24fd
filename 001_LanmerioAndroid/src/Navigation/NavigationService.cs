/*
 * Does app navigation on Android. At construction it scans the executing assembly and maps each
 * screen view model type to the fragment built on it, and PerformNavigation turns a view model
 * type plus an optional parameter into a fragment transaction. Before navigating it requires
 * MainActivity to be at least Created, clears dialogs at every fragment level, finds the visible
 * non-dialog fragment under the root host and asks it whether leaving is allowed. Each failed
 * check reports NavigationFailure, and some also delay or reset the pending navigation kept by the
 * base. On success, registered overrides get first chance, then the new fragment goes over the
 * hidden current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Feedback;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Microsoft.Maui.ApplicationModel;
using AsyncAwaitBestPractices;
using Uri = Android.Net.Uri;

namespace Lanmerio.Android.Navigation;

public class NavigationService : BaseNavigationService
{
    private readonly List<INavigationOverride> _navigationOverrides;
    private readonly Dictionary<Type, Type> _fragmentsDict = new();

    public NavigationService(
        INavigationContext context,
        IUserContext userContext,
        IEnumerable<INavigationOverride> navigationOverrides,
        IExternalAppsLinkCreator externalAppsLinkCreator)
        : base(context, userContext, externalAppsLinkCreator)
    {
        // Overrides are kept in the order given, and that order matters because the first one that
        // accepts a navigation handles it.
        _navigationOverrides = new(navigationOverrides);

        MapFragments();
    }

    public override void WriteFeedback()
    {
        var context = Platform.CurrentActivity;
        var intent = new Intent(Intent.ActionSendto);
        intent.SetData(Uri.Parse(ExternalAppsLinkCreator.FeedbackMessageWithAppAndDeviceData));
        // NewTask is required because the activity is started from the application context rather
        // than from an activity.
        intent.AddFlags(ActivityFlags.NewTask);

        try
        {
            // Any exception from starting the intent, such as no app handling the SENDTO uri, is
            // swallowed, so writing feedback fails silently.
            context?.ApplicationContext.StartActivity(intent);
        }
        catch (Exception) { }
    }

    public override void CallToLanmerioSupport() => StartCallActivity(ExternalAppsLinkCreator.CallToLanmerioSupport);

    public override void CallTo(string number) => StartCallActivity(ExternalAppsLinkCreator.CallTo(number));

    private void StartCallActivity(string callUri)
    {
        var context = Platform.CurrentActivity;
        var intent = new Intent(Intent.ActionDial, Uri.Parse(callUri));
        intent.AddFlags(ActivityFlags.NewTask);
        context?.ApplicationContext.StartActivity(intent);
    }
    
    protected override void PerformNavigation(Type viewModelType, object? parameter = null)
    {
        // A missing activity, root or current fragment calls DelayNavigation before failing, while
        // a refusal from dialogs or the current fragment only fails, leaving any delay or reset to
        // CanNavigateFrom.
        var activity = GetActivity();
        if (activity == null)
        {
            DelayNavigation();
            NavigationFailure();
            return;
        }

        if (!HandleDialogFragments(activity.SupportFragmentManager))
        {
            NavigationFailure();
            return;
        }
        
        var rootFragment = GetRootFragment(activity);
        if (rootFragment == null)
        {
            DelayNavigation();
            NavigationFailure();
            return;
        }

        var currentFragment = GetCurrentFragment(rootFragment);
        if (currentFragment == null)
        {
            DelayNavigation();
            NavigationFailure();
            return;
        }

        if (!CanNavigateFrom(currentFragment))
        {
            NavigationFailure();
            return;
        }
        
        // A view model type with no mapped fragment throws KeyNotFoundException here, after all
        // checks have passed.
        var fragmentType = _fragmentsDict[viewModelType];
        var fragment = activity.SupportFragmentManager.FragmentFactory.Instantiate(fragmentType);
        if (parameter != null)
        {
            fragment.Arguments = parameter.ToNavBundle();
        }

        try
        {
            // Queued transactions run first so the hide and add below act on a settled stack. If
            // the manager throws, for example while it is already executing, the delayed
            // navigation is dropped rather than kept.
            currentFragment.ParentFragmentManager.ExecutePendingTransactions();
        }
        catch (Exception)
        {
            ResetDelayedNavigation();
            NavigationFailure();
            return;
        }

        // Errors from the async part report NavigationFailure. NavigationSuccessful has already
        // been reported by then, so a late error reports both.
        NavigateAsync(currentFragment, fragment).SafeFireAndForget(_ => NavigationFailure(), true);
    }
    
    private void MapFragments()
    {
        var genericBaseTypes = new List<Type>
        {
            typeof(BaseFragment<>),
            typeof(BaseToolbarFragment<>),
            typeof(BaseBottomSheetDialogFragment<>),
            typeof(BaseDialogFragment<>),
            typeof(BaseScannerFragment<>)
        };

        // Only non-generic types whose direct base is one of the five generic bases count. For
        // example, class X : BaseFragment<FooViewModel> maps FooViewModel to X, but a type
        // deriving through an intermediate class is skipped.
        var types = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.BaseType != null 
                                                                          && t.BaseType.IsGenericType 
                                                                          && !t.IsGenericType
                                                                          && genericBaseTypes.Contains(t.BaseType.GetGenericTypeDefinition()));
        
        foreach (var type in types)
        {
            var genericTypes = type.BaseType?.GetGenericArguments();
            if (genericTypes is not {Length: >= 1})
                continue;

            var baseViewModelType = genericTypes[0];
            // IsSubclassOf is false for ScreenViewModel itself, so only its derived types are
            // mapped.
            if (!baseViewModelType.IsSubclassOf(typeof(ScreenViewModel)))
                continue;
            
            // The first type found for a view model wins, and since GetTypes has no guaranteed
            // order, two fragments for one view model map unpredictably.
            if (!_fragmentsDict.ContainsKey(baseViewModelType))
                _fragmentsDict[baseViewModelType] = type;
        }
    }
    
    private AppCompatActivity? GetActivity()
    {
        // Only MainActivity counts, and only from Created onward. Any other current activity makes
        // navigation be delayed.
        if (Platform.CurrentActivity is MainActivity { Lifecycle.CurrentState: var state } mainActivity
            && state.IsAtLeast(Lifecycle.State.Created))
        {
            return mainActivity;
        }

        return null;
    }
    
    private Fragment? GetRootFragment(AppCompatActivity activity)
    {
        return activity.SupportFragmentManager.FindFragmentById(Resource.Id.fragment);
    }

    private static Fragment? GetCurrentFragment(Fragment rootFragment)
    {
        // The price checker root looks among its own siblings, while the two bottom-navigation
        // hosts look in their container's child manager. The last non-dialog fragment is the most
        // recently added one. Any other root gives null, which delays navigation.
        return rootFragment switch
        {
            PriceCheckerFragment => rootFragment.ParentFragmentManager.Fragments.Where(f => f is not DialogFragment).LastOrDefault(),
            BottomNavigationHostFragment hostFragment => hostFragment.GetContainer().ChildFragmentManager.Fragments.Where(f => f is not DialogFragment).LastOrDefault(),
            BottomNavigationNotAuthHostFragment notAuthHostFragment => notAuthHostFragment.GetContainer().ChildFragmentManager.Fragments.Where(f => f is not DialogFragment).LastOrDefault(),
            _ => null
        };
    }

    private bool HandleDialogFragments(FragmentManager rootManager, int depth = 0)
    {
        // Depth 0 is the activity's manager, so levels 0 to 9 are checked, and a deeper tree
        // blocks navigation outright.
        if (depth > 9)
            return false;

        var mayHandle = true;
        var currentFragments = rootManager.Fragments.ToList();
        if (currentFragments.Any())
        {
            // Children are processed, and their dialogs dismissed, before this level's fragments
            // are asked. All stops at the first child tree that refuses.
            mayHandle = currentFragments.All(x => HandleDialogFragments(x.ChildFragmentManager, depth + 1));
        }
        
        // CanNavigateFrom may delay or reset navigation as a side effect, and All stops at the
        // first fragment that refuses.
        if (mayHandle && currentFragments.All(CanNavigateFrom))
        {
            currentFragments
                .SelectNotNull(x => x as DialogFragment)
                .ForEach(x => x.DismissAllowingStateLoss());

            return true;
        }

        return false;
    }
    
    private bool CanNavigateFrom(Fragment currentFragment)
    {
        // Fragments that don't implement IOnNavigateFrom count as Possible, and an unlisted value
        // also falls through to true at the end.
        var navigationType = (currentFragment as IOnNavigateFrom)?.OnNavigateFrom() ?? NavigationPossibilityType.Possible;

        if (navigationType == NavigationPossibilityType.Possible)
            return true;
        
        if (navigationType == NavigationPossibilityType.Impossible)
        {
            ResetDelayedNavigation();
            return false;
        }

        if (navigationType == NavigationPossibilityType.Delayed)
        {
            DelayNavigation();
            return false;
        }

        return true;
    }
    
    private async Task NavigateAsync(Fragment currentFragment, Fragment fragment)
    {
        // Success is reported before the overrides run or the transaction commits.
        NavigationSuccessful();

        foreach (var navigationOverride in _navigationOverrides)
        {
            if (navigationOverride.ShouldOverrideNavigation(currentFragment, fragment))
            {
                navigationOverride.Navigate(currentFragment, fragment);
                return;
            }
        }

        var parentFragmentManager = await currentFragment.GetParentFragmentManagerAsync();

        // Hide keeps the current fragment and its state alive, and the new fragment is added into
        // the same container id. AddToBackStack means back removes the new fragment and shows the
        // current one again.
        parentFragmentManager.BeginTransaction()
            .Hide(currentFragment)
            .Add(currentFragment.Id, fragment)
            .AddToBackStack(null)
            .Commit();
    }
}
