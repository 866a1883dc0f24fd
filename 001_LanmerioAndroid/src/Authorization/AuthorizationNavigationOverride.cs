/*
 * Intercepts navigation whose destination is exactly RegisterFragment, LoginFragment or
 * AuthOrRegisterFragment. Instead of showing that destination, it opens ToolbarContainerFragment
 * as a bottom sheet on the activity's support fragment manager. The container picks its first
 * child screen itself, so the destination instance is discarded.
 */
using System;
using System.Collections.Generic;
using Android.Util;
using AndroidX.Fragment.App;
using Lanmerio.Android.Authorization.Login;
using Lanmerio.Android.Authorization.Registration;
using Lanmerio.Android.Navigation;
using Google.Android.Material.BottomSheet;
using Button = Android.Widget.Button;
using Class = Java.Lang.Class;
using EditText = Android.Widget.EditText;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.Authorization;

public class AuthorizationNavigationOverride : INavigationOverride
{
    private readonly List<Type> _typesToOverride = new List<Type>()
    {
        typeof(RegisterFragment),
        typeof(LoginFragment),
        typeof(AuthOrRegisterFragment)
    };

    public AuthorizationNavigationOverride()
    {
        
    }
    public void Navigate(Fragment currentFragment, Fragment destination)
    {
        var activity = currentFragment.Activity;
        // Instantiates through the activity's FragmentFactory by class name rather than with new,
        // so whatever factory the activity installed supplies the instance. No arguments are set,
        // so the container starts in its Auth launch state.
        var bottomSheetDialog = activity.SupportFragmentManager.FragmentFactory!.Instantiate(activity.ClassLoader, Class.FromType(typeof(ToolbarContainerFragment)).Name) as BottomSheetDialogFragment;
        bottomSheetDialog.Show(activity.SupportFragmentManager, ToolbarContainerFragment.Tag);
    }

    public bool ShouldOverrideNavigation(Fragment currentFragment, Fragment destination)
    {
        // Type equality, so subclasses of these fragments are not intercepted.
        return _typesToOverride.Contains(destination.GetType());
    }
}
