/*
 * Describes one tutorial by its content type, title, description, URL and banner URL;
 * TutorialViewModel reads it directly and wraps Description in HTML.
 */
namespace Lanmerio.Common.InfoPages.Models;

public class Tutorial
{
    public Tutorial(TutorialContentType contentType, string title, string description, string url, string bannerUrl)
    {
        ContentType = contentType;
        Title = title;
        Description = description;
        Url = url;
        BannerUrl = bannerUrl;
    }

    public TutorialContentType ContentType { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string Url { get; set; }
    public string BannerUrl { get; set; }
}
