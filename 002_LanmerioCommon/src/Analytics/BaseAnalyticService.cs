/*
 * Base for analytics services that keeps each backend's user id in step with the login state. The
 * constructor subscribes to the user context's login and logout events, and each event routes the
 * profile, or null, to SetUserId.
 */
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Lanmerio.Common.Analytics;

public abstract class BaseAnalyticService : IAnalyticsService
{
    private readonly IUserContext _userContext;
    
    protected BaseAnalyticService(IUserContext userContext)
    {
        _userContext = userContext;

        _userContext.BeforeLoggedOut += OnLoggedOut;
        _userContext.AfterLoggedIn += OnLoggedIn;
    }

    /// <summary>
    /// The constructor does not call this; derived classes call it to push the profile that is
    /// current at start-up.
    /// </summary>
    protected virtual void Initialize()
    {
        SetUserId(_userContext.Profile);
    }

    private Task OnLoggedOut()
    {
        // Passes null, so every SetUserId override must accept a null profile.
        SetUserId(null);
        
        return Task.CompletedTask;
    }

    private Task OnLoggedIn()
    {
        SetUserId(_userContext.Profile);

        return Task.CompletedTask;
    }

    public abstract void TrackEvent(string eventName);
    
    public abstract void TrackEvent(string eventName, IDictionary<string, string> parameters);
    
    public abstract void TrackScreen(string screenName);

    protected abstract void SetUserId(ProfileModel model);
}
