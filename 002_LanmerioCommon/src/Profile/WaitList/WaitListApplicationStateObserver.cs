/*
 * Refreshes the wait-list badge when the app resumes. It does this only for an authorized user and
 * only when the current screen is not the wait list. OnPaused and Start do nothing.
 */
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics.YandexAppMetrica.DataStores;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Profile.WaitList;

public class WaitListApplicationStateObserver : IApplicationStateObserver
{
    private readonly IUserContext _userContext;
    private readonly WaitListProducts _waitListProducts;
    private readonly ScreenDataStore _screenDataStore;

    public WaitListApplicationStateObserver(
        WaitListProducts waitListProducts,
        IUserContext userContext,
        ScreenDataStore screenDataStore)
    {
        _userContext = userContext;
        _waitListProducts = waitListProducts;
        _screenDataStore = screenDataStore;
    }

    public void OnPaused()
    {
    }

    public void OnResumed()
    {
        if (!_userContext.Authorized)
        {
            return;
        }
        
        // If GetCurrentScreenViewModelType returns null, the comparison is unequal and the badge
        // is still refreshed. UpdateBadge is started without being awaited, so OnResumed returns
        // at once.
        if (_screenDataStore.GetCurrentScreenViewModelType()?.GetType() != typeof(WaitListViewModel))
        {
            _waitListProducts.UpdateBadge().SafeFireAndForget();
        }
    }

    public void Start()
    {
    }
}
