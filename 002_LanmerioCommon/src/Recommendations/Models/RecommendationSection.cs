/*
 * Internal pairing of a section's title, identifier and priority with the IAlgorithm that maps its
 * request; all four are get-only and set in the constructor.
 */
namespace Lanmerio.Common.Recommendations.Models;

internal sealed class RecommendationSection
{
    public string Title { get; }

    public string Identifier { get; }

    public int Priority { get; }

    public IAlgorithm Algorithm { get; }

    public RecommendationSection(string title, string identifier, int priority, IAlgorithm algorithm)
    {
        Title = title;
        Identifier = identifier;
        Priority = priority;
        Algorithm = algorithm;
    }
}
