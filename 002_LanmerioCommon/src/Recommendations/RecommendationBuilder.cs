/*
 * Collects recommendation sections into one LoadRequest so that several blocks can be loaded
 * together. Each public Add method wraps its arguments in an algorithm object and passes it to the
 * shared Add, which gives the section the next priority from a running counter. Sections therefore
 * keep the order they were added in. The refresh mode and chevron flag are stored separately and
 * copied into the request by Build. Every setter returns the same builder, so calls can be
 * chained.
 */
using Lanmerio.Common.Recommendations.Models;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// Позволяет объеденять несколько блоков с рекомендациями в один лоадер, 
/// для того чтобы пользователю была быстрая загрузка
/// </summary>
internal sealed class RecommendationBuilder
{
    private readonly List<RecommendationSection> _blocks = [];
    /// <summary>
    /// Running priority counter: the first section gets 0, the second 1, and so on; it is never
    /// reset, so a reused builder keeps counting.
    /// </summary>
    private int _order = 0;
    /// <summary>
    /// Stays at the enum's default value when SetRefreshMode is never called.
    /// </summary>
    private RefreshMode _mode;
    private bool _showShevronButton;

    /// <summary>
    /// Private sink for every public Add method; it only appends, so duplicate identifiers are kept
    /// as separate sections.
    /// </summary>
    private RecommendationBuilder Add(RecommendationSection block)
    {
        _blocks.Add(block);
        return this;
    }

    public RecommendationBuilder Add(string title, string identifier, IAlgorithm algorithm)
    {
        // Post-increment hands out the current counter value and then bumps it, so priorities are
        // unique within one builder.
        return Add(new RecommendationSection(
            title: title,
            identifier: identifier,
            priority: _order++,
            algorithm: algorithm));
    }

    public RecommendationBuilder AddRelated(string title, string identifier, string stockId, params string[] productIds)
    {
        return Add(title, identifier, new RelatedAlgorithm(productIds, stockId));
    }

    public RecommendationBuilder AddAlternative(string title, string identifier, string stockId, params string[] productIds)
    {
        return Add(title, identifier, new AlternativesAlgorithm(productIds, stockId));
    }

    public RecommendationBuilder AddPopular(string title, string identifier, string stockId)
    {
        return Add(title, identifier, new PopularAlgorithm(stockId));
    }

    public RecommendationBuilder AddPopularInCategory(string title, string identifier, string stockId, params string[] categoryIds)
    {
        return Add(title, identifier, new PopularInCategoryAlgorithm(categoryIds, stockId));
    }

    public RecommendationBuilder AddPopularInCategoryByPath(string title, string identifier, string stockId, params string[] categoryPaths)
    {
        return Add(title, identifier, new PopularInCategoryByPathAlgorithm(categoryPaths, stockId));
    }

    public RecommendationBuilder AddSearch(string title, string identifier, string stockId, string searchPhrase)
    {
        return Add(title, identifier, new SearchAlgorithm(searchPhrase, stockId));
    }

    public RecommendationBuilder AddPersonal(string title, string identifier, string stockId)
    {
        return Add(title, identifier, new PersonalAlgorithm(stockId));
    }

    public RecommendationBuilder AddPersonalOrdered(string title, string identifier, string stockId)
    {
        return Add(title, identifier, new PersonalOrderedAlgorithm(stockId));
    }

    public RecommendationBuilder AddPersonalViewed(string title, string identifier, string stockId)
    {
        return Add(title, identifier, new PersonalViewedAlgorithm(stockId));
    }

    public RecommendationBuilder SetRefreshMode(RefreshMode mode)
    {
        _mode = mode;
        return this;
    }

    public RecommendationBuilder ShowShevronButton(bool show)
    {
        _showShevronButton = show;
        return this;
    }

    /// <summary>
    /// ToArray copies the list, so sections added after Build do not appear in a request that was
    /// already built.
    /// </summary>
    public LoadRequest Build()
    {
        return new LoadRequest
        {
            Sections = _blocks.ToArray(),
            Mode = _mode,
            ShowShevronButton = _showShevronButton
        };
    }
}
