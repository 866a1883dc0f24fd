/*
 * Routes every navigation request through one main-thread entry point, which rewrites the
 * destination by login state before handing it to the subclass's PerformNavigation. Two pending
 * targets live in the shared navigation context: one to replay after login, and one to replay when
 * the app signals it is ready. Subclasses call DelayNavigation, NavigationSuccessful or
 * NavigationFailure to save, clear or drop the last requested destination held in this instance.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.Profile;
using System;
using System.Linq;
using Lanmerio.Common.Feedback;

namespace Lanmerio.Common.Navigation;

public abstract class BaseNavigationService : INavigationService
{
    private readonly IUserContext _userContext;
    protected readonly INavigationContext NavigationContext;
    protected readonly IExternalAppsLinkCreator ExternalAppsLinkCreator;
    /// <summary>
    /// Last destination and parameter handed to PerformNavigation; DelayNavigation copies them into
    /// the context so an unfinished attempt can be replayed later.
    /// </summary>
    private Type? CurrentDestination { get; set; }
    private object? CurrentParameter { get; set; }

    public BaseNavigationService(
        INavigationContext context,
        IUserContext userContext,
        IExternalAppsLinkCreator externalAppsLinkCreator)
    {
        _userContext = userContext;
        NavigationContext = context;
        ExternalAppsLinkCreator = externalAppsLinkCreator;
    }

    public void NavigateTo(Type viewModelType, object? parameter = null, Action? afterNavigation = null)
    {
        // The redirection checks and PerformNavigation run later on the main thread, so this
        // method returns before navigation happens; afterNavigation runs right after
        // PerformNavigation returns, on that same thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Check authorization
            if (!_userContext.Authorized && RequiresAuthorization(viewModelType))
            {
                // The original target is kept so ReadyForNavigationAfterAuth can resume it after
                // login; the auth screen itself gets no parameter.
                NavigationContext.AfterAuthNavigationType = viewModelType;
                NavigationContext.AfterAuthNavigationParameter = parameter;
                viewModelType = typeof(AuthOrRegisterViewModel);
                parameter = null;
            }

            // Signed-in users asking for an auth screen land on the profile instead; this cannot
            // undo the block above, which only fires for unauthorized users.
            if (_userContext.Authorized && (viewModelType == typeof(AuthOrRegisterViewModel)
                                        || viewModelType == typeof(LoginViewModel)
                                        || viewModelType == typeof(RegisterViewModel)))
            {
                viewModelType = typeof(ProfileViewModel);
                parameter = null;
            }

            CurrentDestination = viewModelType;
            CurrentParameter = parameter;
            
            PerformNavigation(viewModelType, parameter);
            afterNavigation?.Invoke();
        });
    }

    public virtual void ReadyForDelayedNavigation()
    {
        // A delayed target takes priority and is cleared before NavigateTo, so a repeated call
        // cannot replay it twice.
        if (NavigationContext.DelayedNavigationType is not null)
        {
            var type = NavigationContext.DelayedNavigationType;
            var parameter = NavigationContext.DelayedNavigationParameter;

            NavigationContext.DelayedNavigationType = null;
            NavigationContext.DelayedNavigationParameter = null;

            NavigateTo(type, parameter);
        }

        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            ReadyForNavigationAfterAuth();
        }

    }

    public virtual void ReadyForNavigationAfterAuth()
    {
        if (NavigationContext.AfterAuthNavigationType is not null)
        {
            var type = NavigationContext.AfterAuthNavigationType;
            var parameter = NavigationContext.AfterAuthNavigationParameter;

            // Cleared before navigating; if the user is still not authorized, NavigateTo stores
            // the same target again, so it is not lost.
            NavigationContext.AfterAuthNavigationType = null;
            NavigationContext.AfterAuthNavigationParameter = null;
            
            NavigateTo(type, parameter);
        }
    }

    protected void DelayNavigation()
    {
        // Copies the in-flight destination; after a success or failure both are null, so calling
        // this then clears the delayed target.
        NavigationContext.DelayedNavigationType = CurrentDestination;
        NavigationContext.DelayedNavigationParameter = CurrentParameter;
    }

    protected void ResetDelayedNavigation()
    {
        NavigationContext.DelayedNavigationType = null;
        NavigationContext.DelayedNavigationParameter = null;
    }
    
    /// <summary>
    /// Clears both the delayed target and the in-flight one, whereas NavigationFailure keeps any
    /// delayed target so it can still be replayed.
    /// </summary>
    protected void NavigationSuccessful()
    {
        NavigationContext.DelayedNavigationType = null;
        NavigationContext.DelayedNavigationParameter = null;
        CurrentDestination = null;
        CurrentParameter = null;
    }

    protected void NavigationFailure()
    {
        CurrentDestination = null;
        CurrentParameter = null;
    }
    
    protected abstract void PerformNavigation(Type viewModelType, object? parameter);

    /// <summary>
    /// True when the type carries RequiresAuthorizationAttribute, including inherited ones since
    /// inherit is true, or is the profile view model, which is protected even without the
    /// attribute.
    /// </summary>
    private bool RequiresAuthorization(Type viewModelType)
    {
        // Check for RequiresAuthorization attribute
        if (viewModelType.GetCustomAttributes(true)
                .Any(x => x is RequiresAuthorizationAttribute)
            || viewModelType == typeof(ProfileViewModel))
        {
            return true;
        }

        return false;
    }
    
    public abstract void WriteFeedback();

    public abstract void CallToLanmerioSupport();

    public abstract void CallTo(string number);
}
