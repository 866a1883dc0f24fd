/*
 * Carries the sections to load, a RefreshMode, and ShowShevronButton, which is true unless set.
 */
namespace Lanmerio.Common.Recommendations.Models;

internal sealed class LoadRequest
{
    public RecommendationSection[] Sections { get; set; }

    public RefreshMode Mode { get; set; }

    public bool ShowShevronButton { get; set; } = true;
}
