/*
 * Holds one info page as the app uses it, plus a reduced form of it for list screens.
 */
namespace Lanmerio.Common.InfoPages.Models;

public class InfoPage
{
    /// <summary>
    /// Position and IconUrl come from the data, so they can be set here even though the response
    /// DTO's constructor takes no position.
    /// </summary>
    public InfoPage(InfoContentType infoContentType, InfoPagePosition position, string slug, string? url, string? title, string? content,
        string bannerUrl, string? iconUrl)
    {
        ContentType = infoContentType;
        Position = position;
        Slug = slug;
        Url = url;
        Title = title;
        Content = content;
        BannerUrl = bannerUrl;
        IconUrl = iconUrl;
    }

    public InfoContentType ContentType { get; set; }
    public InfoPagePosition Position { get; set; }
    public string Slug { get; set; }
    public string? Url { get; set; }
    public string? Title { get; set; }
    public string? Content { get; set; }
    public string? BannerUrl { get; set; }
    public string? IconUrl { get; set; }
}

/// <summary>
/// Keeps only the slug, title and icon needed to list a page and open it by slug.
/// </summary>
public class InfoPageIntermediateModel
{
    public string Slug { get; }
    public string Title { get; }
    public string IconUrl { get; }

    public InfoPageIntermediateModel(InfoPage infoPage)
    {
        Slug = infoPage.Slug;
        // The ! operator only silences the nullable warning; it performs no runtime check, so a
        // null title is stored as null.
        Title = infoPage.Title!;
        IconUrl = infoPage.IconUrl!;
    }
}
