/*
 * Bridges app lifecycle events to the safe-entrance manager. Pausing records a background
 * transition. Resuming records a foreground transition and then, only when ShouldShowEnterPinCode
 * returns true, calls the subclass hook ShowEnterPinPageIfNeeded. Start does nothing.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.SafeEntrance.Managers;

namespace Lanmerio.Common.SafeEntrance;

public abstract class BaseSafeEntranceAppStateObserver : IApplicationStateObserver
{
    private readonly ISafeEntranceManager _safeEntranceManager;

    protected BaseSafeEntranceAppStateObserver(ISafeEntranceManager safeEntranceManager)
    {
        _safeEntranceManager = safeEntranceManager;
    }

    public void OnPaused()
    {
        _safeEntranceManager.MarkBackgroundTransitionForSafeEntrance();
    }

    public void OnResumed()
    {
        _safeEntranceManager.MarkForegroundTransitionForSafeEntrance();

        if (!_safeEntranceManager.ShouldShowEnterPinCode())
        {
            return;
        }

        ShowEnterPinPageIfNeeded();
    }

    public void Start()
    {
    }

    protected abstract void ShowEnterPinPageIfNeeded();
}
