/*
 * Asks the recommendations manager to refresh when the app resumes after a pause. _inBackground is
 * set on pause and cleared after the refresh, so a resume without a preceding pause triggers
 * nothing. Start does nothing.
 */
using Lanmerio.Common.Common;

namespace Lanmerio.Common.Recommendations;

public class RecommendationsApplicationObserver : IApplicationStateObserver
{
    private readonly IRecommendationsManager _recommendationsManager;
    private bool _inBackground;

    public RecommendationsApplicationObserver(IRecommendationsManager recommendationsManager)
    {
        _recommendationsManager = recommendationsManager;
    }

    public void Start()
    {
    }

    public void OnResumed()
    {
        if (_inBackground)
        {
            _recommendationsManager.RefreshRecommendations();
            _inBackground = false;
        }
    }

    public void OnPaused()
    {
        _inBackground = true;
    }
}
